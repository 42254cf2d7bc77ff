using System.ComponentModel;
using System.Windows.Forms;
using LocalizerDotNetWinForms;

namespace WinFormsTests
{
    /// <summary>A form as the designer writes it: its texts come from LocalizedForm.resx through the localizer component.</summary>
    public class LocalizedForm : Form
    {
        public readonly Label label1 = new Label();
        public readonly Button button1 = new Button();

        public LocalizedForm()
        {
            // Resources come through the localizer, so catalogue texts override the resx ones
            // where present.
            LocalizerComponent.GetResourceManager(typeof(LocalizedForm), out ComponentResourceManager resources);
            resources.ApplyResources(label1, "label1");
            resources.ApplyResources(button1, "button1");
            // "$this" is the designer's resource key for the form itself.
            resources.ApplyResources(this, "$this");
            Controls.Add(label1);
            Controls.Add(button1);
        }
    }
}
