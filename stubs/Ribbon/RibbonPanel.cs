// Stand-in for RibbonPanel of the Ribbon-for-WinForms library, written from its callers: a group
// of ribbon items on a ToolStrip with the panel's title beneath it.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonPanel
    {
        internal readonly Panel Box = new Panel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink };
        private readonly ToolStrip _strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.None, AutoSize = true, ImageScalingSize = new Size(32, 32) };
        private readonly Label _title = new Label { Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter, Height = 16 };
        private bool _visible = true;
        private bool _enabled = true;

        public RibbonPanel()
        {
            Box.Controls.Add(_strip);
            Box.Controls.Add(_title);
            Items = new RibbonCollection<RibbonItem>((i, item) => _strip.Items.Insert(i, item.Item), item => _strip.Items.Remove(item.Item));
        }

        /// <summary>
        /// The library draws a small dialog launcher when set; there is none here.
        /// </summary>
        public bool ButtonMoreVisible { get; set; }

        public string Text
        {
            get { return _title.Text; }
            set { _title.Text = value; }
        }

        /// <summary>
        /// Visible and Enabled report the state last set, whether or not the ribbon is shown.
        /// </summary>
        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Box.Visible = value; }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Box.Enabled = value; }
        }

        public Collection<RibbonItem> Items { get; private set; }
    }
}
