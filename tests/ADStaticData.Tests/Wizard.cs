using System;
using System.Reflection;
using System.Windows.Forms;

namespace ADStaticData.Tests
{
    /// <summary>Reaches the controls and handlers that a user reaches on a page.</summary>
    static class Wizard
    {
        public static T Control<T>(UserControl page, string name)
        {
            return (T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        }

        /// <summary>Shows the page in a window, which gives its lists their bindings.</summary>
        public static Form Show(UserControl page)
        {
            Form form = new Form();
            form.Controls.Add(page);
            form.Show();
            return form;
        }

        public static void Click(UserControl page, string handler)
        {
            page.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { page, EventArgs.Empty });
        }
    }
}
