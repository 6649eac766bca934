/*
 * Collects the referent and the creation mode for the company the payroll software sends, in a
 * modal dialog. Affiche drives it: it fills the e-mail and the list of existing companies, builds
 * the two-column layout, shows the dialog and, once Valider has set an OK result, copies the
 * fields back into the caller's InputCreateCompany. Both radio buttons sit in the same table, so
 * checking one unchecks the other, and each change of the merge button switches the referent
 * fields on or off through EnableReferent.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace SeeConnector.Company
{
    /// <summary>
    /// The creation dialog: shows the company the payroll software passes, asks for the referent,
    /// and lets the user create the company or, when companies already exist, link it to one of
    /// them or merge it into one.
    /// </summary>
    public class FormCompanyCreation : Form
    {
        /// <summary>
        /// The list holds only the two items added in the constructor, and DropDownList allows no
        /// typed text, so Text is either one of them or empty when nothing was picked.
        /// </summary>
        private readonly ComboBox comboBoxCivilite = new ComboBox { Name = "comboBoxCivilite", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox textBoxPrenom = new TextBox { Name = "textBoxPrenom" };
        private readonly TextBox textBoxNom = new TextBox { Name = "textBoxNom" };
        private readonly TextBox textBoxEmail = new TextBox { Name = "textBoxEmail" };
        private readonly TextBox textBoxTelephone = new TextBox { Name = "textBoxTelephone" };
        private readonly RadioButton radioButtonCreer = new RadioButton { Name = "radioButtonCreer", Text = "Créer la société", Checked = true, AutoSize = true };
        private readonly RadioButton radioButtonFusionner = new RadioButton { Name = "radioButtonFusionner", Text = "Fusionner avec la société", AutoSize = true };
        private readonly ComboBox comboBoxSociete = new ComboBox { Name = "comboBoxSociete", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button buttonValider = new Button { Name = "buttonValider", Text = "Valider" };
        /// <summary>
        /// Its DialogResult closes the dialog as Cancel without going through Valider, so Affiche
        /// then returns false.
        /// </summary>
        private readonly Button buttonAnnuler = new Button { Name = "buttonAnnuler", Text = "Annuler", DialogResult = DialogResult.Cancel };

        public FormCompanyCreation()
        {
            Text = "Création de la société";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            comboBoxCivilite.Items.AddRange(new object[] { "M", "F" });
            // Enter runs Valider through AcceptButton, and Escape acts as Annuler.
            AcceptButton = buttonValider;
            CancelButton = buttonAnnuler;
            buttonValider.Click += (sender, e) => Valider();
            // Only the merge button is watched, because its CheckedChanged also fires when it is
            // unchecked by picking the create button.
            radioButtonFusionner.CheckedChanged += (sender, e) => EnableReferent();
        }

        private TableLayoutPanel BuildLayout(InputCreateCompany aData)
        {
            // With two columns, each Add call fills one row with a caption and then its control.
            TableLayoutPanel MyTable = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(10) };
            Add(MyTable, "Raison sociale", new Label { Text = aData.companyName, AutoSize = true });
            Add(MyTable, "Nombre de salariés", new Label { Text = aData.numberOfEmployee.ToString(), AutoSize = true });
            Add(MyTable, "Civilité", comboBoxCivilite);
            Add(MyTable, "Prénom", textBoxPrenom);
            Add(MyTable, "Nom", textBoxNom);
            Add(MyTable, "E-mail", textBoxEmail);
            Add(MyTable, "Téléphone", textBoxTelephone);
            Add(MyTable, "", radioButtonCreer);
            Add(MyTable, "", radioButtonFusionner);
            Add(MyTable, "Société existante", comboBoxSociete);
            FlowLayoutPanel MyButtons = new FlowLayoutPanel { AutoSize = true };
            MyButtons.Controls.Add(buttonValider);
            MyButtons.Controls.Add(buttonAnnuler);
            Add(MyTable, "", MyButtons);
            return MyTable;
        }

        private static void Add(TableLayoutPanel aTable, string aLabel, Control aControl)
        {
            // Only input controls get the fixed width; labels, radio buttons and the button panel
            // keep their AutoSize width.
            if (aControl is TextBox || aControl is ComboBox)
            {
                aControl.Width = 250;
            }
            aTable.Controls.Add(new Label { Text = aLabel, AutoSize = true, Anchor = AnchorStyles.Left });
            aTable.Controls.Add(aControl);
        }

        /// <summary>
        /// A merged company keeps the referent of the company it joins.
        /// </summary>
        private void EnableReferent()
        {
            bool MyCreation = !radioButtonFusionner.Checked;
            comboBoxCivilite.Enabled = textBoxPrenom.Enabled = textBoxNom.Enabled = textBoxEmail.Enabled = textBoxTelephone.Enabled = MyCreation;
        }

        /// <summary>
        /// A merge needs the company it goes into; anything else closes the dialog as validated.
        /// </summary>
        private void Valider()
        {
            // Returning without setting a DialogResult keeps the dialog open, and the tint marks
            // the missing company.
            if (radioButtonFusionner.Checked && comboBoxSociete.SelectedItem == null)
            {
                comboBoxSociete.BackColor = Color.MistyRose;
                return;
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Shows the dialog filled from aData and returns true when validated, with the referent
        /// fields, the mode (modeLinkCompany false = merge) and the chosen company's id in
        /// destIdCompany written back into aData.
        /// </summary>
        public bool Affiche(ref InputCreateCompany aData, ref bool modeLinkCompany, bool aFirstSynchronisation, List<CompanyConfiguration> aCompanies)
        {
            textBoxEmail.Text = aData.referentEmailAddress;
            foreach (CompanyConfiguration MyCompany in aCompanies)
            {
                comboBoxSociete.Items.Add(MyCompany.RaisonSociale);
            }
            // Linking and merging need an existing company.
            radioButtonFusionner.Enabled = comboBoxSociete.Enabled = !aFirstSynchronisation;
            // The layout is built only here, after the list and the enabled states are set. Each
            // call appends the companies and another layout, so one instance serves a single call.
            Controls.Add(BuildLayout(aData));
            if (ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            // True when creating and false when merging.
            modeLinkCompany = !radioButtonFusionner.Checked;
            aData.referentGender = comboBoxCivilite.Text;
            aData.referentFirstName = textBoxPrenom.Text;
            aData.referentLastName = textBoxNom.Text;
            aData.referentEmailAddress = textBoxEmail.Text;
            aData.phone = textBoxTelephone.Text;
            // The combo items were added in the order of aCompanies, so the index maps back. With
            // companies A and B and B chosen, index 1 gives aCompanies[1].IdSocieteSEE. An index
            // of -1, as on a first synchronisation where the list is disabled, gives null. A
            // company picked while create is checked is still written.
            aData.destIdCompany = comboBoxSociete.SelectedIndex < 0 ? null : aCompanies[comboBoxSociete.SelectedIndex].IdSocieteSEE;
            return true;
        }
    }
}
