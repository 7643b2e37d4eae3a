/*
 * Options of one generator run (Word document or DDL script): the output file, the kinds of
 * objects to write and an optional schema filter, where null means every schema.
 */
using System.Collections.Generic;

namespace Tordador.Dg.Cfg
{
    public interface IDocSettings
    {
        string Path { get; set; }
        string FileName { get; set; }
        bool GenerateFunction { get; set; }
        bool GenerateRole { get; set; }
        bool GenerateSchema { get; set; }
        bool GenerateStoredProcedure { get; set; }
        bool GenerateTable { get; set; }
        bool GenerateView { get; set; }
        bool OpenFile { get; set; }
        List<string> FilterSchemas { get; set; }
    }
}
