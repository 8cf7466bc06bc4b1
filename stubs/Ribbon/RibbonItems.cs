// Stand-in for the items of the Ribbon-for-WinForms library (RibbonItem, RibbonButton,
// RibbonOrbMenuItem, RibbonSeparator) and its orb drop-down, written from their callers: each
// item is a ToolStrip item underneath, and the orb drop-down is the ribbon's "File" menu.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public abstract class RibbonItem
    {
        internal readonly ToolStripItem Item;

        protected RibbonItem(ToolStripItem item)
        {
            Item = item;
        }
    }

    public class RibbonSeparator : RibbonItem
    {
        public RibbonSeparator()
            : base(new ToolStripSeparator())
        {
        }
    }

    /// <summary>
    /// Visible, Enabled and Checked report the state last set, whether or not the ribbon is shown.
    /// </summary>
    public class RibbonButton : RibbonItem
    {
        private Image _image;
        private Image _smallImage;
        private bool _visible = true;
        private bool _enabled = true;
        private bool _checked;
        private string _toolTip;

        public RibbonButton(string text)
            : this(new ToolStripButton(text) { TextImageRelation = TextImageRelation.ImageAboveText, ImageScaling = ToolStripItemImageScaling.None, AutoToolTip = false })
        {
        }

        protected RibbonButton(ToolStripItem item)
            : base(item)
        {
            item.Click += (s, e) => PerformClick();
        }

        public event EventHandler Click;

        public string Text
        {
            get { return Item.Text; }
            set { Item.Text = value; }
        }

        public Image Image
        {
            get { return _image; }
            set { _image = value; UpdateImage(); }
        }

        public Image SmallImage
        {
            get { return _smallImage; }
            set { _smallImage = value; UpdateImage(); }
        }

        public bool CheckOnClick { get; set; }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                _checked = value;
                var button = Item as ToolStripButton;
                if (button != null)
                    button.Checked = value;
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Item.Enabled = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set { _visible = value; Item.Visible = value; }
        }

        /// <summary>
        /// The largest size the library may draw the button in; buttons here always show their
        /// large image with the text beneath.
        /// </summary>
        public RibbonElementSizeMode MaxSizeMode { get; set; }

        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; Item.ToolTipText = value; }
        }

        /// <summary>
        /// Clicks the button as the user would: a disabled button does nothing, and with
        /// CheckOnClick the check is toggled before Click is raised.
        /// </summary>
        public void PerformClick()
        {
            if (!_enabled)
                return;

            if (CheckOnClick)
                Checked = !Checked;

            var click = Click;
            if (click != null)
                click(this, EventArgs.Empty);
        }

        private void UpdateImage()
        {
            Item.Image = Item is ToolStripMenuItem ? (_smallImage ?? _image) : (_image ?? _smallImage);
        }
    }

    public class RibbonOrbMenuItem : RibbonButton
    {
        public RibbonOrbMenuItem(string text)
            : base(new ToolStripMenuItem(text))
        {
        }

        public RibbonArrowDirection DropDownArrowDirection { get; set; }

        public RibbonButtonStyle Style { get; set; }
    }

    /// <summary>
    /// The "File" menu that drops down from the ribbon's orb; MenuItems holds its entries in
    /// order.
    /// </summary>
    public class RibbonOrbDropDown : ToolStripDropDownMenu
    {
        public RibbonOrbDropDown()
        {
            MenuItems = new RibbonCollection<RibbonItem>((i, item) => Items.Insert(i, item.Item), item => Items.Remove(item.Item));
        }

        public int BorderRoundness { get; set; }

        public Collection<RibbonItem> MenuItems { get; private set; }
    }
}
