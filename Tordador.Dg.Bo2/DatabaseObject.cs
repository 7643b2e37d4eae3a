/*
 * Defines the shape shared by every modelled object: identity, definition text, extended
 * properties and load/save flags. DatabaseObjectBase holds that common state and leaves only
 * InitializeBaseEp for each kind to write. Each subclass constructor picks the default property
 * name from Description or MsDescription and sets Type. InitializeBaseEp then builds BaseEp from
 * names already set on the object, so it must run after those names are filled.
 */
using System;
using System.Collections.Generic;
using T = Tordador.Dg.Bo2.Enum.DatabaseObjectDescTypeEnum;

namespace Tordador.Dg.Bo2 {
    public interface IDatabaseObject {
        T Type { get; set; }
        string DefaulEpName { get; set; }
        string DatabaseName { get; set; }
        int Id { get; set; }
        string Name { get; set; }
        Dictionary<string, string> Properties { get; }
        string Definition { get; set; }
        List<ExtendedProperty> ExtendedProperties { get; set; }
        ExtendedProperty BaseEp { get; set; }
        string OverviewAsHtml { get; set; }
        void InitializeBaseEp();
        bool IsMsShipped { get; set; }
        bool IsLoaded { get; set; }
        bool IsOverviewCreated { get; set; }
        bool IsExtendedPropertiesLoaded { get; set; }
        bool IsSaved { get; set; }
    }

    public abstract class DatabaseObjectBase : IDatabaseObject {
        public EventHandler OnItemEpEndEdit;
        public abstract void InitializeBaseEp();
        public T Type { get; set; }
        public string DefaulEpName { get; set; }
        public string DatabaseName { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Properties { get; set; }
        public List<ExtendedProperty> ExtendedProperties { get; set; }
        public string Definition { get; set; }
        public string OverviewAsHtml { get; set; }
        public ExtendedProperty BaseEp { get; set; }
        public bool IsMsShipped { get; set; }
        public bool IsLoaded { get; set; }
        public bool IsOverviewCreated { get; set; }
        public bool IsExtendedPropertiesLoaded { get; set; }
        public bool IsSaved { get; set; }

        /// <summary>
        /// Field initializers run before any constructor body, so subclass constructors can already
        /// read these texts when they set DefaulEpName.
        /// </summary>
        public string Description = "Description";
        public string MsDescription = "MS_Description";

        /// <summary>
        /// A new object counts as saved but not loaded; Properties, ExtendedProperties and BaseEp
        /// stay null until something assigns them.
        /// </summary>
        protected DatabaseObjectBase() {
            this.IsLoaded = false;
            this.IsOverviewCreated = false;
            this.IsSaved = true;
        }
    }
}
