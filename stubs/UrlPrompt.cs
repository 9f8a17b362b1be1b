// Stand-in for GroupLab.GTNetworking's URL prompt: a modal dialog that asks for a shared dictionary URL.
using System.Windows.Forms;

namespace GroupLab.GTNetworking
{
    public class UrlPrompt : Form
    {
        private readonly TextBox urlTextBox = new TextBox();

        private UrlPrompt(string url)
        {
            Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            urlTextBox.SetBounds(8, 8, 284, 20);
            okButton.SetBounds(136, 38, 75, 23);
            cancelButton.SetBounds(217, 38, 75, 23);
            urlTextBox.Text = url;
            Controls.AddRange(new Control[] { urlTextBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(300, 70);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Shared Dictionary URL";
        }

        public static DialogResult Show(ref string url)
        {
            using (UrlPrompt prompt = new UrlPrompt(url))
            {
                DialogResult result = prompt.ShowDialog();
                if (result == DialogResult.OK)
                    url = prompt.urlTextBox.Text;
                return result;
            }
        }
    }
}
