/*
 * Database principals: PrincipalBase addresses its property at USER level by its own Name and
 * leaves both lower levels as 'default'. Role reuses that layout unchanged and only fixes
 * PrincipalType to R and Type to Role.
 */
using Tordador.Dg.Bo2.Enum;

namespace Tordador.Dg.Bo2 {
    public class PrincipalBase : DatabaseObjectBase {
        public PrincipalTypeEnum PrincipalType { get; set; }

        /// <summary>
        /// PrincipalBase never sets Type, so it keeps the enum's zero value, Default; only
        /// subclasses such as Role give it a kind.
        /// </summary>
        public PrincipalBase() {
            this.DefaulEpName = Description;
        }
        public override void InitializeBaseEp() {
            this.BaseEp = new ExtendedProperty {
                Name = "default",
                level0_object_type = "USER",
                level0_object_name = this.Name,
                level1_object_type = "default",
                level1_object_name = "default",
                level2_object_type = "default",
                level2_object_name = "default"
            };
        }
    }
    public class Role : PrincipalBase {
        public Role() {
            this.DefaulEpName = Description;
            this.PrincipalType = PrincipalTypeEnum.R;
            this.Type = DatabaseObjectDescTypeEnum.Role;
        }
    }
}
