/*
 * Plain generator options; FilterSchemas stays null, meaning no schema filter.
 */
using System.Collections.Generic;

namespace Tordador.Dg.Cfg.Bo
{
    public class DocSettings : IDocSettings
    {
        /// <summary>
        /// Path and FileName start null, and nothing in this class joins or checks them.
        /// </summary>
        public string Path { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// Like every Generate flag here, this starts false, so a new instance selects no kind of
        /// object. In the DDL walk this one flag selects both table-valued and scalar functions.
        /// </summary>
        public bool GenerateFunction { get; set; }
        public bool GenerateRole { get; set; }
        public bool GenerateSchema { get; set; }
        public bool GenerateStoredProcedure { get; set; }
        public bool GenerateTable { get; set; }
        public bool GenerateView { get; set; }
        public bool OpenFile { get; set; }
        public List<string> FilterSchemas { get; set; }
    }
}
