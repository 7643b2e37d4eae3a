/*
 * Generates the database documentation by walking one loaded database and writing each part
 * through a single WordManager instance. StartByDocSettings creates the document and writes the
 * title page. It then emits headed sections for schemas, tables, views, procedures and functions
 * according to the IDocSettings flags and schema filter, and finally adds the contents table and
 * saves. Each object is checked against the schema filter before it is loaded, and
 * AddExtendedProperties writes its properties under its heading. The two boolean properties must
 * be set before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tordador.Dg.Bll;
using Tordador.Dg.Bo2;
using Tordador.Dg.Cfg;
using Tordador.Dg.Dal;

namespace Tordador.Dg.MsWord
{
    public class DescriptionManager
    {
        /// <summary>
        /// Checked for every procedure and function; when false, which is the default, the Result
        /// Set subsection is left out.
        /// </summary>
        public bool IsResultSetEnabled { get; set; }
        public bool IsDefinitionEnabled { get; set; }

        public void StartByDocSettings(IDocSettings doc)
        {
            IConnDataStruct data = ConnectionData.Instance.Data;
            Database db = new Database{Name = data.Database};
            db.InitializeBaseEp();
            DatabaseObjectLoader.Load(db);

            WordManager wordManager = new WordManager();
            wordManager.CreateDoc();
            wordManager.AddTitle(db.Name);
            // Two page breaks leave page 1 for the title and page 2 empty. ContentTable later
            // moves to page 2 and puts the table of contents there, so the database heading starts
            // on page 3.
            wordManager.InsertBreak();
            wordManager.InsertBreak();


            // Heading levels shape the contents table: the database is Heading 1, each object
            // Heading 2, and the Result Set and Definition subsections Heading 3.
            wordManager.AddParagraph(string.Format("Database: [{0}]", db.Name), wordManager.StyleHeading1);

            AddExtendedProperties(db, wordManager);

            if (doc.GenerateSchema)
            {
                foreach (IDatabaseObject schema in db.Schemas)
                {
                    // A schema is filtered by its own name; the check comes before Load, so
                    // excluded objects are never loaded.
                    if (!GenerateForThisSchema(doc.FilterSchemas, schema.Name))
                        continue;

                    DatabaseObjectLoader.Load(schema);

                    wordManager.AddParagraph(string.Format("Schema: [{0}]", schema.Name), wordManager.StyleHeading2);

                    AddExtendedProperties(schema, wordManager);
                }
            }

            if (doc.GenerateTable)
            {
                foreach (TableBase t in db.Tables)
                {
                    if (!GenerateForThisSchema(doc.FilterSchemas, t.SchemaName))
                        continue;

                    DatabaseObjectLoader.Load(t);

                    wordManager.AddParagraph(string.Format("Table: [{0}].[{1}]", t.SchemaName,t.Name),
                                             wordManager.StyleHeading2);

                    AddExtendedProperties(t, wordManager);

                    wordManager.AddTable(t);
                }
            }

            if (doc.GenerateView)
            {
                foreach (TableBase v in db.Views)
                {
                    if (!GenerateForThisSchema(doc.FilterSchemas, v.SchemaName))
                        continue;

                    DatabaseObjectLoader.Load(v);

                    wordManager.AddParagraph(string.Format("View: [{0}].[{1}]", v.SchemaName, v.Name),
                                             wordManager.StyleHeading2);

                    AddExtendedProperties(v, wordManager);

                    wordManager.AddTable(v);
                }
            }

            if (doc.GenerateStoredProcedure)
            {
                foreach (RoutineBase o in db.Procedures)
                {
                    if (!GenerateForThisSchema(doc.FilterSchemas, o.SchemaName))
                        continue;

                    DatabaseObjectLoader.Load(o);

                    wordManager.AddParagraph(string.Format("Stored Procedure: [{0}].[{1}]", o.SchemaName, o.Name),
									         wordManager.StyleHeading2);

                    AddExtendedProperties(o, wordManager);

                    if (IsResultSetEnabled)
                    {
                        wordManager.AddParagraph("Result Set", wordManager.StyleHeading3);

                        wordManager.AddTable(o);
                    }
					
					if (IsDefinitionEnabled)
					{
						wordManager.AddParagraph("Definition",
												 wordManager.StyleHeading3);
						// Formatting with "{0}" turns a null Definition into an empty string
						// instead of passing null on.
						wordManager.AddDefinition(string.Format("{0}", o.Definition),wordManager.StyleDefinition);
					}
                }
            }

            if (doc.GenerateFunction)
            {
                foreach (RoutineBase o in db.Functions)
                {
                    if (!GenerateForThisSchema(doc.FilterSchemas, o.SchemaName))
                        continue;

                    DatabaseObjectLoader.Load(o);


                    wordManager.AddParagraph(string.Format("Function: [{0}].[{1}]", o.SchemaName, o.Name),
                                             wordManager.StyleHeading2);

                    AddExtendedProperties(o, wordManager);

                    if (IsResultSetEnabled)
                    {
                        wordManager.AddParagraph("Result Set", wordManager.StyleHeading3);

                        wordManager.AddTable(o);
                    }
					
					if (IsDefinitionEnabled)
					{
						wordManager.AddParagraph("Definition",
												 wordManager.StyleHeading3);
						wordManager.AddDefinition(string.Format("{0}",  o.Definition), wordManager.StyleDefinition);
					}
                }
            }

            // The contents table is built from the headings present when it is inserted, so this
            // call must come after all sections and before saving.
            wordManager.ContentTable();

            wordManager.SaveAndOpenDoc(doc);
        }

        /// <summary>
        /// Writes each extended property of the object as body text under the current heading, in
        /// collection order. A null collection writes nothing, and properties with a null or empty
        /// value are skipped.
        /// </summary>
        private static void AddExtendedProperties(IDatabaseObject dbObject, WordManager wordManager)
        {
            if (dbObject.ExtendedProperties == null) return;
            foreach (ExtendedProperty ep in dbObject.ExtendedProperties)
            {
                if (string.IsNullOrEmpty(ep.Value)) continue;

                // Description properties are printed as bare text; any other property is prefixed
                // with its name, e.g. a property Owner with value Sales becomes "Owner: Sales".
                if (ep.Name == "MS_Description" || ep.Name == "Description")
                {
                    wordManager.AddParagraph(ep.Value, wordManager.StyleText);
                }
                else
                {
                    wordManager.AddParagraph(string.Format("{0}: {1}", ep.Name, ep.Value), wordManager.StyleText);
                }
            }
        }

        // Hilfsmethode zur Vermeidung von mehrfachem eingeben des selben if-Statements
        private static bool GenerateForThisSchema(IList<string> schemasForGenerate, string schemaName)
        {
            // A null filter list means every schema is documented, while an empty list matches
            // nothing and suppresses every filtered section; otherwise the name must be contained
            // in the list.
            if (schemasForGenerate == null || schemasForGenerate.Contains(schemaName))
                return true;

            return false;
        }
    }
}
