// Stand-in for the Ribbon control of the Ribbon-for-WinForms library (Ribbon, RibbonTab and the
// enums the program sets), written from its callers: a strip of tab headers led by the orb's
// "File" menu, above the active tab's panels, all plain WinForms.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public enum RibbonOrbStyle { Office_2010 }

    public enum RibbonTheme { Blue }

    public enum RibbonArrowDirection { Left }

    public enum RibbonButtonStyle { Normal }

    public enum RibbonElementSizeMode { Large }

    public class Ribbon : Control
    {
        private readonly ToolStrip _header = new ToolStrip();
        private readonly ToolStripDropDownButton _orb = new ToolStripDropDownButton("File");
        private readonly Panel _body = new Panel();
        private RibbonTab _activeTab;

        public Ribbon()
        {
            Dock = DockStyle.Top;
            OrbDropDown = new RibbonOrbDropDown();
            _orb.DropDown = OrbDropDown;
            _orb.ShowDropDownArrow = false;
            _header.GripStyle = ToolStripGripStyle.Hidden;
            _header.Dock = DockStyle.Top;
            _header.Items.Add(_orb);
            _body.Dock = DockStyle.Fill;
            Controls.Add(_body);
            Controls.Add(_header);
            Tabs = new RibbonCollection<RibbonTab>(TabInserted, null);
        }

        public bool CaptionBarVisible { get; set; }

        /// <summary>
        /// A minimized ribbon shows the tab headers only.
        /// </summary>
        public bool Minimized
        {
            get { return !_body.Visible; }
            set { _body.Visible = !value; }
        }

        public RibbonOrbDropDown OrbDropDown { get; private set; }

        public Image OrbImage
        {
            get { return _orb.Image; }
            set { _orb.Image = value; }
        }

        public RibbonOrbStyle OrbStyle { get; set; }

        public string OrbText
        {
            get { return _orb.Text; }
            set { _orb.Text = value; }
        }

        public Font RibbonTabFont
        {
            get { return _header.Font; }
            set { _header.Font = value; }
        }

        public Padding TabsMargin
        {
            get { return _header.Padding; }
            set { _header.Padding = value; }
        }

        public RibbonTheme ThemeColor { get; set; }

        public Collection<RibbonTab> Tabs { get; private set; }

        private void ShowTab(RibbonTab tab)
        {
            _activeTab = tab;
            _body.Controls.Clear();
            foreach (var t in Tabs)
                t.Header.Checked = t == tab;
            _body.Controls.Add(tab.Body);
        }

        private void TabInserted(int index, RibbonTab tab)
        {
            _header.Items.Insert(index + 1, tab.Header);
            tab.Header.Click += (s, e) => ShowTab(tab);
            if (_activeTab == null)
                ShowTab(tab);
        }
    }

    public class RibbonTab
    {
        internal readonly ToolStripButton Header = new ToolStripButton();
        internal readonly FlowLayoutPanel Body = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };

        public RibbonTab()
        {
            Panels = new RibbonCollection<RibbonPanel>(
                (i, p) => { Body.Controls.Add(p.Box); Body.Controls.SetChildIndex(p.Box, i); }, null);
        }

        public string Text
        {
            get { return Header.Text; }
            set { Header.Text = value; }
        }

        public Collection<RibbonPanel> Panels { get; private set; }
    }

    /// <summary>
    /// Ordered list that tells its owner of every item put in or taken out, so the WinForms
    /// controls underneath follow it. Only the orb's menu has items taken out (removed is null
    /// for the others).
    /// </summary>
    internal class RibbonCollection<T> : Collection<T>
    {
        private readonly Action<int, T> _inserted;
        private readonly Action<T> _removed;

        internal RibbonCollection(Action<int, T> inserted, Action<T> removed)
        {
            _inserted = inserted;
            _removed = removed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _inserted(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _removed(item);
        }
    }
}
