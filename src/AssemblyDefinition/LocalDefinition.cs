namespace AssemblyDefinition
{
    class LocalDefinition
    {
        /// <summary>
        /// Holds the same start year that GlobalDefinition compares _this_year against.
        /// </summary>
        public const string copyright_year    = "2011";
        public const string description       = "ALPEdiusShareServer";
    }
}
