/*
 * Holds the fixed values the editor shares: the source file extension, the plugin names for the
 * program, function, function block and global variable list editors, the component type keywords,
 * the catalog name and a file name length limit.
 */
namespace StEditor.Application
{
    public static class Constants
    {
        public const string SourceCodeExtension = "st";

        /// <summary>
        /// Plugin names are tied to component types: no prefix for programs, "fc." for functions and
        /// "fb." for function blocks.
        /// </summary>
        public static string ProgramPluginName => "programm_editor.plugin";
        public static string FunctionPluginName => "fc.programm_editor.plugin";
        public static string FunctionBlockPluginName => "fb.programm_editor.plugin";

        public static string GlobalVariableListPluginName = "global_variable_list_editor.plugin";

        public const string ProgramComponentType = "PROGRAM";
        public const string FunctionComponentType = "FUNCTION";
        public const string FunctionBlockComponentType = "FUNCTION_BLOCK";

        public const string PouCatalogName = "POU";

        /// <summary>
        /// Upper bound on file name length, in characters, for component files.
        /// </summary>
        public const int MaxFileNameLength = 260;
    }
}
