using System.Reflection;
using System.Windows.Forms;
using OBMEVAN.Utils.LanguageManager;

namespace OBMEVAN.ConfigManager
{
    public static class initLang
    {
        /// <summary>
        /// Sets the text of the form and of every control in it, at any depth, and the caption of
        /// each of its grid columns, from the language entry "formName.controlName"; a control with
        /// no entry keeps its text.
        /// </summary>
        public static void LocaleForm(Form form, string formName)
        {
            Locale(form, formName);
            foreach (FieldInfo field in form.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object column = field.GetValue(form);
                PropertyInfo caption = column == null ? null : column.GetType().GetProperty("Caption", typeof(string));
                string text = LanguageTable.Get(formName + "." + field.Name);
                if (caption != null && caption.CanWrite && text != null)
                {
                    caption.SetValue(column, text, null);
                }
            }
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
