/*
 * Reads, saves and deletes the extended properties attached to a database object. Every operation
 * starts from a clone of the object's BaseEp, which supplies the level0, level1 and level2 names
 * and types that address the object; only the name, value and old name differ per entry. Load
 * fills ExtendedProperties once, Save writes each entry as an update or an add, Delete removes one
 * entry from both the database and the list, and GetAllExtendedProperties joins the values into
 * one string for display.
 */
namespace Tordador.Dg.Bll
{
    using Tordador.Dg.Bo2;
    using Tordador.Dg.Dal.Dao;

    /// <summary>
    /// Classe que manipula as propriedades extendidas de um objeto
    /// </summary>
    public static class ExtendedPropertyManager
    {
        #region Public Methods

        /// <summary>
        /// Carrega as extended properties de um objeto
        /// </summary>        
        /// <param name="dbObject">objeto que possui extended properties</param>
        public static void Load(IDatabaseObject dbObject)
        {
            // An object without a BaseEp has no addressable properties. Its ExtendedProperties is
            // left as it is and the loaded flag stays false.
            if (dbObject.BaseEp == null || dbObject.IsExtendedPropertiesLoaded)
            {
                return;
            }

            dbObject.ExtendedProperties = ExtendedPropertyDao.GetExtendedProperties(dbObject.BaseEp);

            // When the object has a default property name and the database returned none, a
            // placeholder with that name is added so there is always one entry to edit. Save later
            // treats it as new and inserts it.
            if (!string.IsNullOrEmpty(dbObject.DefaulEpName) && dbObject.ExtendedProperties.Count == 0)
            {
                // Cloning BaseEp gives the placeholder the same level names and types as the
                // object itself.
                ExtendedProperty ep = dbObject.BaseEp.Clone();
                ep.Name = dbObject.DefaulEpName;
                dbObject.ExtendedProperties.Add(ep);
            }

            dbObject.IsExtendedPropertiesLoaded = true;
        }

        /// <param name="name">name da extended properties</param>
        /// <param name="dbObject">objeto onde a extended properities foi carregada</param>
        /// <returns>extended properties procurada</returns>
        public static ExtendedProperty GetByName(string name, IDatabaseObject dbObject)
        {
            // The clone only serves as a lookup key. Whatever ExtendedPropertyDao returns replaces
            // it, and the object's own list is not touched.
            ExtendedProperty ep = dbObject.BaseEp.Clone();
            ep.Name = name;
            ep = ExtendedPropertyDao.GetExtendedProperty(ep);
            return ep;
        }

        /// <summary>
        /// Deleta uma extended properties
        /// </summary>
        /// <param name="extendedProperty">extended properities que sera deletada</param>        
        /// <param name="dbObject">objeto onde a extended properities foi carregada</param>
        public static void Delete(ExtendedProperty extendedProperty, IDatabaseObject dbObject)
        {
            // Only entries already in the object's list can be deleted. An entry with a null name
            // is ignored entirely and stays in the list.
            if (extendedProperty != null && dbObject.ExtendedProperties.Contains(extendedProperty))
            {
                if (extendedProperty.Name != null)
                {
                    // The database row is deleted before the entry is removed from the list, so if
                    // the delete throws, the entry stays in the list.
                    ExtendedPropertyDao.DeleteExtendedProperty(extendedProperty);
                    dbObject.ExtendedProperties.Remove(extendedProperty);
                }
            }
        }

        /// <summary>
        /// Salva as extended properties
        /// </summary>        
        /// <param name="dbObject">objeto onde a extended properities foi carregada</param>
        public static void Save(IDatabaseObject dbObject)
        {
            if (dbObject == null)
            {
                return;
            }

            foreach (ExtendedProperty extendedProperty in dbObject.ExtendedProperties)
            {
                // Entries already stored are updated in place. Others are added only if they have
                // a name or a value, so entirely blank entries are skipped.
                if (ExtendedPropertyDao.HasExtendedProperty(extendedProperty))
                {
                    ExtendedPropertyDao.UpdateExtendedProperty(extendedProperty);
                }
                else if (!string.IsNullOrEmpty(extendedProperty.Name) || !string.IsNullOrEmpty(extendedProperty.Value))
                {
                    // This handles a rename. When the name differs from a non-null OldName, the
                    // property stored under the old name is deleted first, and then the entry is
                    // added under its new name. For example, OldName "A" and Name "B" deletes "A"
                    // and then adds "B".
                    if (extendedProperty.Name != extendedProperty.OldName && extendedProperty.OldName != null)
                    {
                        var epToDelete = dbObject.BaseEp.Clone();
                        epToDelete.Name = extendedProperty.OldName;
                        ExtendedPropertyDao.DeleteExtendedProperty(epToDelete);
                    }

                    // The level names and types are copied from a fresh clone of BaseEp, so the
                    // added property is attached to this object whatever addressing the entry
                    // carried before.
                    ExtendedProperty ep = dbObject.BaseEp.Clone();
                    extendedProperty.level0_object_name = ep.level0_object_name;
                    extendedProperty.level0_object_type = ep.level0_object_type;
                    extendedProperty.level1_object_name = ep.level1_object_name;
                    extendedProperty.level1_object_type = ep.level1_object_type;
                    extendedProperty.level2_object_name = ep.level2_object_name;
                    extendedProperty.level2_object_type = ep.level2_object_type;

                    ExtendedPropertyDao.AddExtendedProperty(extendedProperty);
                }
            }
        }

        /// <summary>
        /// Obtem todas as extended properties de um objeto
        /// </summary>
        /// <param name="databaseObject">objeto onde a extended properities foi carregada</param>
        /// <returns>extended properties procurada</returns>
        public static string GetAllExtendedProperties(IDatabaseObject databaseObject)
        {
            var result = string.Empty;
            if (databaseObject.ExtendedProperties != null)
            {
                var value = string.Empty;
                foreach (ExtendedProperty extendedProperty in databaseObject.ExtendedProperties)
                {
                    // A separator is added only once value is non-empty, so leading empty values
                    // add no blank lines. For example, values "", "x", "y" give "x\r\ny".
                    value += string.IsNullOrEmpty(value) ? extendedProperty.Value : "\r\n" + extendedProperty.Value;
                }

                // If every value was empty, the result is the "&nbsp" text instead. A null
                // ExtendedProperties returns the empty string.
                result = string.IsNullOrEmpty(value) ? "&nbsp" : value;
            }

            return result;
        }

        #endregion
    }
}
