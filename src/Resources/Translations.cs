using System.Resources;

namespace ObleDex.Resources
{
    /// <summary>
    /// The texts of the user interface, read from Translations.resx.
    /// </summary>
    internal static class Translations
    {
        /// <summary>
        /// The base name must match the namespace and file name of the embedded Translations.resx.
        /// Otherwise every lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("ObleDex.Resources.Translations", typeof(Translations).Assembly);

        /// <summary>
        /// Each property looks its text up on every read in the current UI culture, so texts follow
        /// a culture change. A key missing from the resources gives null.
        /// </summary>
        internal static string ArrayItem => resourceManager.GetString("ArrayItem");
        internal static string ClosingUnsavedChanges => resourceManager.GetString("ClosingUnsavedChanges");
        internal static string CursorElement => resourceManager.GetString("CursorElement");
        internal static string Displays => resourceManager.GetString("Displays");
        internal static string ErrorDcpFileNotFound => resourceManager.GetString("ErrorDcpFileNotFound");
        internal static string ErrorLibraryNotFound => resourceManager.GetString("ErrorLibraryNotFound");
        internal static string ErrorProjectFileNotFound => resourceManager.GetString("ErrorProjectFileNotFound");
        internal static string ExportFinished => resourceManager.GetString("ExportFinished");
        internal static string Frames => resourceManager.GetString("Frames");
        internal static string Libraries => resourceManager.GetString("Libraries");
        internal static string LoadingMessage => resourceManager.GetString("LoadingMessage");
        internal static string LoadingProgressMessage => resourceManager.GetString("LoadingProgressMessage");
        internal static string NoDefaultParameterValue => resourceManager.GetString("NoDefaultParameterValue");
        internal static string Project => resourceManager.GetString("Project");
        internal static string StatusElement => resourceManager.GetString("StatusElement");
        internal static string VariableDisplayNumberDoesNotExist => resourceManager.GetString("VariableDisplayNumberDoesNotExist");
    }
}
