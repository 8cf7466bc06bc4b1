// Stand-in for the items of the Ribbon-for-WinForms library (RibbonItem, RibbonButton,
// RibbonOrbMenuItem, RibbonSeparator) and its orb drop-down, written from their callers: a panel
// item is a plain control, an orb menu item a ToolStripMenuItem of the ribbon's "File" menu.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms
{
    /// <summary>
    /// A ribbon item is a control on its panel, or an entry of the orb's menu.
    /// </summary>
    public abstract class RibbonItem
    {
        internal readonly Control Control;
        internal readonly ToolStripItem MenuItem;

        protected RibbonItem(Control control, ToolStripItem menuItem)
        {
            Control = control;
            MenuItem = menuItem;
        }
    }

    public class RibbonSeparator : RibbonItem
    {
        public RibbonSeparator()
            : base(new Label { AutoSize = false, BorderStyle = BorderStyle.Fixed3D, Width = 2, Height = 60 }, new ToolStripSeparator())
        {
        }
    }

    /// <summary>
    /// On a panel the button shows its large image above the text, and looks pressed while
    /// checked. Visible, Enabled and Checked report the state last set, whether or not the ribbon
    /// is shown.
    /// </summary>
    public class RibbonButton : RibbonItem
    {
        private static readonly ToolTip ToolTips = new ToolTip();
        private Image _image;
        private Image _smallImage;
        private bool _visible = true;
        private bool _enabled = true;
        private bool _checked;
        private string _toolTip;

        public RibbonButton(string text)
            : base(CreateButton(text), null)
        {
            Control.Click += (s, e) => PerformClick();
        }

        protected RibbonButton(ToolStripMenuItem menuItem)
            : base(null, menuItem)
        {
            MenuItem.Click += (s, e) => PerformClick();
        }

        public event EventHandler Click;

        public string Text
        {
            get { return Control.Text; }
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
                if (Control != null)
                    ((CheckBox)Control).Checked = value;
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                _enabled = value;
                if (Control != null)
                    Control.Enabled = value;
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                if (Control != null)
                    Control.Visible = value;
            }
        }

        /// <summary>
        /// The largest size the library may draw the button in; buttons here always show their
        /// large image with the text beneath.
        /// </summary>
        public RibbonElementSizeMode MaxSizeMode { get; set; }

        public string ToolTip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                if (Control != null)
                    ToolTips.SetToolTip(Control, value);
            }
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

        private static CheckBox CreateButton(string text)
        {
            var button = new CheckBox
            {
                Appearance = Appearance.Button,
                AutoCheck = false,
                AutoSize = true,
                FlatStyle = FlatStyle.Flat,
                MinimumSize = new Size(48, 0),
                Text = text,
                TextImageRelation = TextImageRelation.ImageAboveText
            };
            button.FlatAppearance.BorderSize = 0;
            button.FlatAppearance.CheckedBackColor = SystemColors.GradientActiveCaption;
            return button;
        }

        private void UpdateImage()
        {
            if (Control != null)
                ((CheckBox)Control).Image = _image ?? _smallImage;
            else
                MenuItem.Image = _smallImage ?? _image;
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
            MenuItems = new RibbonCollection<RibbonItem>((i, item) => Items.Insert(i, item.MenuItem), item => Items.Remove(item.MenuItem));
        }

        public int BorderRoundness { get; set; }

        public Collection<RibbonItem> MenuItems { get; private set; }
    }
}
