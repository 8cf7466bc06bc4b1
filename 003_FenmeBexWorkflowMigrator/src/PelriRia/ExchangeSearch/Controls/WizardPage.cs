using System.ComponentModel;
using System.Windows.Forms;

namespace PelriRia.ExchangeSearch.Controls
{
    /// <summary>
    /// One page of a WizardForm. The wizard calls Activated each time the page is shown and
    /// Deactivated each time it is left; Deactivated returning false keeps the wizard on the page.
    /// </summary>
    public class WizardPage : UserControl
    {
        private string _title;
        private string _description;

        public WizardPage()
        {
            EnableBackButton = true;
        }

        /// <summary>
        /// The wizard is known from the start, so pages can read it in their own constructors.
        /// </summary>
        public WizardPage(WizardForm wizard)
            : this()
        {
            Wizard = wizard;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardForm Wizard { get; internal set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardPage ParentPage { get; internal set; }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                if (Wizard != null)
                    Wizard.UpdateHeader(this);
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                if (Wizard != null)
                    Wizard.UpdateHeader(this);
            }
        }

        [DefaultValue(true)]
        public bool EnableBackButton { get; set; }

        /// <summary>
        /// Set once the page has been shown.
        /// </summary>
        [Browsable(false)]
        public bool Visited { get; internal set; }

        [Browsable(false)]
        public virtual bool IsDataValid
        {
            get { return true; }
        }

        public virtual void Activated()
        {
        }

        public virtual bool Deactivated()
        {
            return true;
        }
    }
}
