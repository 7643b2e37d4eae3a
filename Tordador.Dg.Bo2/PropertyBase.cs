/*
 * Name and value pair shared by extended properties, with fields for tracking edits.
 */
namespace Tordador.Dg.Bo2 {
    public class PropertyBase {
        public string Name { get; set; }
        public string Value { get; set; }
        public string OldName { get; set; }
        public bool IsEdited { get; set; }
    }
}
