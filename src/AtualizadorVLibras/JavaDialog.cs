/*
 * Builds a fixed-size, centered error window whose label tells the user to point JAVA_HOME at a
 * Java 8 installation and restart, with a single OK button that closes it. The window cannot be
 * resized, maximized or minimized.
 */
using System.Drawing;
using System.Windows.Forms;

namespace AtualizadorVLibras
{
    /// <summary>
    /// Shown when the JAVA_HOME environment variable does not point at the Java 8 installation.
    /// </summary>
    class JavaDialog : Form
    {
        public JavaDialog()
        {
            Text = "Erro durante instalação";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            // The size fits the label's right edge (15 + 410 = 425) and the button's bottom (110 +
            // 28 = 138) with a margin.
            ClientSize = new Size(440, 150);

            Label message = new Label();
            message.Text = "A variável de ambiente JAVA_HOME precisa apontar para a pasta de instalação" +
                           " do JAVA versão 8 (por exemplo C:\\Program Files\\Java\\jre1.8.0)." +
                           " Configure a variável e reinicie o computador antes de instalar o VLibras.";
            message.SetBounds(15, 15, 410, 80);

            Button ok = new Button();
            ok.Text = "OK";
            // When the form is shown with ShowDialog, this closes it and makes ShowDialog return
            // OK.
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(345, 110, 80, 28);

            Controls.Add(message);
            Controls.Add(ok);
            // Pressing Enter clicks OK.
            AcceptButton = ok;
        }
    }
}
