/*
 * Builds the file version, product version and legal strings from private constants at compile
 * time, so changing one part updates every string composed from it.
 */
namespace AssemblyDefinition
{
    class GlobalDefinition
    {
        // this year
        private const string _this_year   = "2016";

        // file vwesion
        private const string _filever_major = "7";
        private const string _filever_minor = "5";
        private const string _filever_revision = "3";
        private const string _filever_build_number = "0010";

        // product version
        private const string _prodver_major = "7";
        private const string _prodver_minor = "5";
        private const string _prodver_revision = "3";
        private const string _prodver_build_number = "0010";

        // product name
        private const string _product_name = "EDIUS";


        // copyright year
        private const string str_copyright_year = _this_year == "2011" ? _this_year : "2011-" + _this_year;

        public const string company_name        = "IxmeZo K.K.";
        /// <summary>
        /// Joins the four parts with dots: major 7, minor 5, revision 3 and build 0010 give
        /// 7.5.3.0010; the build number is text, so its leading zeros are kept.
        /// </summary>
        public const string file_version        = _filever_major + "." + _filever_minor + "." + _filever_revision + "." + _filever_build_number;
        public const string product_name        = _product_name;
        public const string product_version     = _prodver_major + "." + _prodver_minor + "." + _prodver_revision + "." + _prodver_build_number;

        public const string legal_trademarks    = _product_name + " is a registered trademark of " + company_name;
        public const string legal_copyright     = "Copyright (C) " + str_copyright_year + " " + company_name + " All rights reserved.";

        public const string file_description   = "ALPEdiusShareServer";
    }
}
