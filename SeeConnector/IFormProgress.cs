/*
 * Contract for a progress display: open and close it, set its title, label, range and current
 * value, and show it.
 */
using System.Windows.Forms;
using System.Xml.Serialization;


namespace SeeConnector
{
    public interface IFormProgress
    {
        void OpenProgress();
        void CloseProgress();
        void SetTitre(string Titre);
        void SetLibelle(string Libelle);
        void SetMinValue(int minValue);
        void SetMaxValue(int maxValue);
        void SetValue(int value);
        void ShowProgress();
    }

}
