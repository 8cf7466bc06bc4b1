// Stand-in for RibbonPanel of the Ribbon-for-WinForms library, written from its callers: a framed
// row of ribbon items with the panel's title beneath it.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public class RibbonPanel
    {
        internal readonly FlowLayoutPanel Box = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, BorderStyle = BorderStyle.FixedSingle };
        private readonly FlowLayoutPanel _row = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = Padding.Empty };
        private readonly Label _title = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        private bool _visible = true;
        private bool _enabled = true;

        public RibbonPanel()
        {
            Box.Controls.Add(_row);
            Box.Controls.Add(_title);
            Items = new RibbonCollection<RibbonItem>(
                (i, item) => { _row.Controls.Add(item.Control); _row.Controls.SetChildIndex(item.Control, i); }, null);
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
