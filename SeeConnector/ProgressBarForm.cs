using System.Windows.Forms;

namespace SeeConnector
{
    /// <summary>
    /// The small window that shows what a call is doing: a title, a label and a progress bar.
    /// </summary>
    public class ProgressBarForm : Form, IFormProgress
    {
        private readonly Label LabelLibelle = new Label { Dock = DockStyle.Top, Height = 30 };
        private readonly ProgressBar BarProgress = new ProgressBar { Dock = DockStyle.Top };

        public ProgressBarForm()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            ClientSize = new System.Drawing.Size(400, 70);
            Padding = new Padding(10);
            Controls.Add(BarProgress);
            Controls.Add(LabelLibelle);
        }

        public void OpenProgress()
        {
            Show();
        }

        public void CloseProgress()
        {
            Close();
        }

        public void SetTitre(string Titre)
        {
            Text = Titre;
        }

        public void SetLibelle(string Libelle)
        {
            LabelLibelle.Text = Libelle;
        }

        public void SetMinValue(int minValue)
        {
            BarProgress.Minimum = minValue;
        }

        public void SetMaxValue(int maxValue)
        {
            BarProgress.Maximum = maxValue;
        }

        public void SetValue(int value)
        {
            BarProgress.Value = value;
        }

        /// <summary>
        /// The calls run on the caller's thread: the window is repainted here.
        /// </summary>
        public void ShowProgress()
        {
            Refresh();
            Application.DoEvents();
        }
    }
}
