/*
 * Creates and stores the HTML overview page for one database object, loading the object first when
 * it is not loaded yet. The object's Type picks which HtmlService page builder is used. Objects
 * that carry SQL code get their Definition highlighted with ColorCode before it goes onto the
 * page. Each builder runs only while IsOverviewCreated is false, so later calls keep the page
 * already stored in OverviewAsHtml.
 */
namespace Tordador.Dg.Bll
{
    using System;

    using Tordador.Dg.Bo2.Enum;
    using Tordador.Dg.Bo2;

    public static class OverviewService
    {
        public static void GenerateOverviewForObject(IDatabaseObject dbObject)
        {
            // The object's details have to be loaded before the page is built, because the
            // builders read its collections, properties and definition.
            if (!dbObject.IsLoaded)
            {
                DatabaseObjectLoader.Load(dbObject);
            }

            // Each branch builds a page only when IsOverviewCreated is false, so calling this
            // again does not rebuild an existing overview. The casts in the Server, Database and
            // Table branches need the object's class to match its Type.
            switch (dbObject.Type)
            {
                case DatabaseObjectDescTypeEnum.Server:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetServerOverview((Server)dbObject);
                    }
                    break;

                case DatabaseObjectDescTypeEnum.Database:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetDatabaseOverview((Database)dbObject);
                    }
                    break;

                case DatabaseObjectDescTypeEnum.Role:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetSingleOverview(dbObject);
                    }
                    break;

                case DatabaseObjectDescTypeEnum.Schema:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetSingleOverview(dbObject);
                    }
                    break;

                case DatabaseObjectDescTypeEnum.Table:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetTableOverview((TableBase)dbObject);
                    }
                    break;

                case DatabaseObjectDescTypeEnum.Column:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetSingleOverview(dbObject);
                    }
                    break;

                case DatabaseObjectDescTypeEnum.View:
                    if (!dbObject.IsOverviewCreated)
                    {
                        // The view definition is turned into SQL-highlighted HTML by ColorCode,
                        // and GetViewOverview puts that HTML into the page after the column, index
                        // and trigger sections.
                        dbObject.OverviewAsHtml = HtmlService.GetViewOverview(dbObject, new ColorCode.CodeColorizer().Colorize(dbObject.Definition, ColorCode.Languages.Sql));
                    }
                    break;

                case DatabaseObjectDescTypeEnum.StoredProcedure:
                    if (!dbObject.IsOverviewCreated)
                    {
                        // Stored procedures, triggers, table functions and scalar functions all
                        // take this path: title, extended properties and a highlighted definition.
                        dbObject.OverviewAsHtml = HtmlService.GetSingleOverviewWithDefinition(dbObject, new ColorCode.CodeColorizer().Colorize(dbObject.Definition, ColorCode.Languages.Sql));
                    }
                    break;

                case DatabaseObjectDescTypeEnum.Trigger:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetSingleOverviewWithDefinition(dbObject, new ColorCode.CodeColorizer().Colorize(dbObject.Definition, ColorCode.Languages.Sql));
                    }
                    break;

                case DatabaseObjectDescTypeEnum.TableValuedFunction:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetSingleOverviewWithDefinition(dbObject, new ColorCode.CodeColorizer().Colorize(dbObject.Definition, ColorCode.Languages.Sql));
                    }
                    break;

                case DatabaseObjectDescTypeEnum.ScalarFunction:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetSingleOverviewWithDefinition(dbObject, new ColorCode.CodeColorizer().Colorize(dbObject.Definition, ColorCode.Languages.Sql));
                    }
                    break;

                case DatabaseObjectDescTypeEnum.AggregateFunction:
                    if (!dbObject.IsOverviewCreated)
                    {
                        // Aggregate functions get no definition section, only the title and
                        // extended properties.
                        dbObject.OverviewAsHtml = HtmlService.GetSingleOverview(dbObject);
                    }
                    break;

                // Any other type, such as the system object types, falls back to a page with only
                // the title and extended properties.
                default:
                    if (!dbObject.IsOverviewCreated)
                    {
                        dbObject.OverviewAsHtml = HtmlService.GetSingleOverview(dbObject);
                    }
                    break;
            }
        }
    }
}
