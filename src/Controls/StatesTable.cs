using System.Collections.Generic;
using ObleDex.Classes;

namespace ObleDex.Controls
{
    /// <summary>
    /// The table on the States tab of Button and Multiple Status elements: the current state and
    /// the list of states, edited row by row as on the other tabs (the states array through its
    /// array editor).
    /// </summary>
    public class StatesTable : PropertiesTable
    {
        public StatesTable(Element element, Project project, List<ElementParameter> parameters)
            : base(element, project, parameters)
        {
        }
    }
}
