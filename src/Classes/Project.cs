/*
 * Holds a project's settings and its lists of displays, frames, libraries and global variables.
 * Assigning Path loads the global variables through an expression resolver built from a .dcp file
 * next to the project. The constructor starts every list empty.
 */
using System;
using System.IO;
using System.Collections.Generic;

using ObleDex.Forms;

namespace ObleDex.Classes
{
    public class Project
    {

        /// <summary>
        /// Backing field for Path, so that assignments can run the DCP loading in the setter.
        /// </summary>
        private String _path;
        #region Properties

        public String Name { get; set; }

        public String Path
        {
            get
            {
                return _path;
            }
            // Setting Path rebuilds ExpressionResolver from DCPPath and replaces GlobalVariables;
            // without a DCP file there is no resolver and the variable list stays as it is.
            // DCPPath reads Name, so Name must be set first; a null Path makes DCPPath throw.
            set
            {
                _path = value;
                if (File.Exists(DCPPath))
                {
                    ExpressionResolver = STExpressionResolver.Create(DCPPath);
                    GlobalVariables = ExpressionResolver.GetVariables();
                }
            }
        
        }

        public String VariableDisplayNumber { get; set; }

        public bool EnableLimitProcessing { get; set; }
       
        public bool EnableBoolMultipleState { get; set; }

        public bool EnableIntProcessValue { get; set; }

        public String FontFile { get; set; }

        public List<Display> Displays { get; private set; }

        /// <summary>
        /// Frames are stored as Display objects, like Displays.
        /// </summary>
        public List<Display> Frames { get; private set; }

        public List<Library> Libraries { get; private set; }

        /// <summary>
        /// The private setter lets only the Path setter replace this list.
        /// </summary>
        public List<Variable> GlobalVariables { get; private set; }

        #endregion

        public Project()
        {
            Displays = new List<Display>();
            Frames = new List<Display>();
            Libraries = new List<Library>();
            GlobalVariables = new List<Variable>();
        }

        /// <summary>
        /// Vraća dostupne elemente
        /// </summary>
        /// <returns>Lista elemenata</returns>
        public List<Element> GetAvailableElements()
        {
            var allElements = new List<Element>();

            Libraries.ForEach(l => allElements.AddRange(l.Elements));

            return allElements;
        }

        public string AltLanguagePath { get; set; }
        
        public string AltLanguageFullPath { get; set; }

        public bool AltLanguageEnabled { get; set; }

        /// <summary>
        /// The file name is Name with its extension changed to "dcp", placed in Path's folder; for
        /// example, Name "Plant" and Path "proj\plant.xml" give "proj\Plant.dcp".
        /// </summary>
        public string DCPPath
        {
            get {
                var dcpFileName = System.IO.Path.ChangeExtension(this.Name,"dcp");
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.Path), dcpFileName);
             }
        }

        public STExpressionResolver ExpressionResolver { get; set; }
    }
}
