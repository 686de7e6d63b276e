/*
 * Keeps undo and redo history of a display as XML snapshots in two stacks of at most 100 entries,
 * where index 0 is the top. Save pushes a snapshot after each change and clears redo. Undo moves
 * the current state to redo and rebuilds the display from the top of undo; Redo does the reverse.
 * A restored snapshot is held in _lastUndoState so the next Save pushes it back before the new
 * state.
 */
using System.Collections.Generic;
using System.Xml;

using ObleDex.Classes.Converters;
using ObleDex.Forms;

namespace ObleDex.Classes
{
    public class OperationHistory
    {
        #region Members

        /// <summary>
        /// When a stack passes this size, LimitedStack drops its oldest entry.
        /// </summary>
        protected const int UNDO_REDO_COUNT = 100;

        protected XmlNode _lastUndoState = null;

        protected LimitedStack<XmlNode> _undo = new LimitedStack<XmlNode>(UNDO_REDO_COUNT);

        protected LimitedStack<XmlNode> _redo = new LimitedStack<XmlNode>(UNDO_REDO_COUNT);

        /// <summary>
        /// True after a Save, when the top of _undo equals the current display.
        /// </summary>
        private bool _anyActionAfterUndo;

        #endregion

        /// <summary>
        /// Undo
        /// </summary>
        public Display Undo(Display display)
        {
            if (IsUndoPossible())
            {
                XmlNode node = DisplayConverter.GetDisplayNode(display);
                _redo.Push(node);

                // After a Save the top entry is the current state itself, so it is discarded
                // first; otherwise the first Undo would restore what is already shown. It is kept
                // when it is the only entry.
                if (_anyActionAfterUndo && _undo.Count > 1)
                {
                    _undo.Pop();
                    _anyActionAfterUndo = false;
                }

                var availableElements = new List<Element>();
                // Displays are rebuilt from XML against the elements of all project libraries.
                FormMain.Instance.Project.Libraries.ForEach(l => availableElements.AddRange(l.Elements));

                _lastUndoState = _undo.Pop();

                Display lastDisplay = DisplayConverter.FromXml(_lastUndoState, availableElements);

                // When the stack empties, the restored state is pushed back if it differs from the
                // state just left, so the oldest state stays available.
                if (_undo.Count == 0)
                {
                    XmlNode lastNode = DisplayConverter.GetDisplayNode(lastDisplay);

                    if (node.InnerXml != lastNode.InnerXml)
                    {
                        _undo.Push(lastNode);
                    }
                }

                return lastDisplay;
            }

            return display;
        }

        /// <summary>
        /// Redo
        /// </summary>
        public Display Redo(Display display)
        {
            if (IsRedoPossible())
            {
                XmlNode node = DisplayConverter.GetDisplayNode(display);
                _undo.Push(node);

                var availableElements = new List<Element>();
                FormMain.Instance.Project.Libraries.ForEach(l => availableElements.AddRange(l.Elements));

                // The redone state is kept as the last restored one, so the next Save pushes it
                // back before the new state.
                _lastUndoState = _redo.Pop();
                return DisplayConverter.FromXml(_lastUndoState, availableElements);
            }

            return display;
        }

        /// <summary>
        /// Provera da li je omogucen undo
        /// </summary>
        public bool IsUndoPossible()
        {
            return _undo.Count > 0;
        }

        /// <summary>
        /// Provera da li je omogucen redo
        /// </summary>
        public bool IsRedoPossible()
        {
            return _redo.Count > 0;
        }

        /// <summary>
        /// Pamti trenutni zapis display-a u zavisnosti od akcije
        /// </summary>
        /// <param name="display">Display Element</param>
        public void Save(Display display)
        {
            XmlNode displayNode = DisplayConverter.GetDisplayNode(display);

            // A snapshot equal to the top of _undo is not stored again.
            if (_undo.Count == 0 || _undo[0].InnerXml != displayNode.InnerXml)
            {
                if (_lastUndoState != null)
                {
                    _undo.Push(_lastUndoState);
                    _lastUndoState = null;
                }

                _undo.Push(displayNode);
                _redo.Clear();

                _anyActionAfterUndo = true;
            }
        }

        public void ClearHistory()
        {
            _undo.Clear();
            _redo.Clear();
            _lastUndoState = null;
            _anyActionAfterUndo = false;
        }
    }
}
