// Stand-in for the DevExpress XtraEditors controls that DropDatabase uses, which no registry here
// serves: thin subclasses of the WinForms controls, so the dialog really shows and takes input.
using System.ComponentModel;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public class TextEdit : TextBox, ISupportInitialize
    {
        // The designer code brackets its settings with BeginInit/EndInit on Properties; the plain
        // TextBox has nothing to defer, so both do nothing.
        public ISupportInitialize Properties
        {
            get { return this; }
        }

        public void BeginInit() { }

        public void EndInit() { }
    }

    public class LabelControl : Label
    {
    }

    public class SimpleButton : Button
    {
    }
}
