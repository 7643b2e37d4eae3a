/*
 * Declares the document-building operations WordManager implements: creating, titling, breaking,
 * adding paragraphs, tables and definitions, the contents table, and saving.
 */
using Tordador.Dg.Bo2;
using Tordador.Dg.Cfg;

namespace Tordador.Dg.MsWord
{
	interface IWordManager
	{
		void AddDefinition(string text, object style);
		void AddParagraph(string text, object style);
		void AddTable(TableBase table);
		void AddTitle(string databaseName);
		void ContentTable();
		void CreateDoc();
		void InsertBreak();
		void SaveAndOpenDoc(IDocSettings doc);
	}
}
