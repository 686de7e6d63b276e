using System.Collections.Generic;
using System.Windows.Forms;
using ObleDex.Classes;

namespace ObleDex.Controls
{
    /// <summary>
    /// The control on the States tab of Button and Multiple Status elements: the current state and
    /// the list of states, edited row by row as on the other tabs (the list of states through its
    /// array editor). The rows keep their height at the top of the larger States tab.
    /// </summary>
    public class StatesTable : UserControl
    {
        private PropertiesTable _propertiesTable;

        public StatesTable(Element element, Project project, List<ElementParameter> parameters)
        {
            _propertiesTable = new PropertiesTable(element, project, parameters)
            {
                AutoSize = true,
                Dock = DockStyle.Top
            };

            Controls.Add(_propertiesTable);
        }
    }
}
