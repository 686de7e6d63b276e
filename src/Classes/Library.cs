/*
 * Describes one element library (name, identifier, version, path, wrapper, description) and the
 * elements it supplies; a new instance starts at version 0 with an empty element list.
 */
using System.Collections.Generic;

namespace ObleDex.Classes
{
    public class Library
    {
        #region Properties

        public string Name { get; set; }

        public ushort Identifier { get; set; }

        public ushort Version { get; set; }

        public string Path { get; set; }

        public string Wrapper { get; set; }

        public string Description { get; set; }

        public List<Element> Elements { get; private set; }

        #endregion

        public Library()
        {
            Elements = new List<Element>();

            Version = 0;
        }
    }
}
