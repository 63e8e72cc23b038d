using System.Windows.Forms;
using OBMEVAN.Utils.LanguageManager;

namespace OBMEVAN.ConfigManager
{
    public static class initLang
    {
        /// <summary>
        /// Sets the text of the form and of every control in it, at any depth, from the language
        /// entry "formName.controlName"; a control with no entry keeps its text.
        /// </summary>
        public static void LocaleForm(Form form, string formName)
        {
            Locale(form, formName);
        }

        private static void Locale(Control control, string formName)
        {
            if (!string.IsNullOrEmpty(control.Name))
            {
                string text = LanguageTable.Get(formName + "." + control.Name);
                if (text != null)
                {
                    control.Text = text;
                }
            }
            foreach (Control child in control.Controls)
            {
                Locale(child, formName);
            }
        }
    }
}
