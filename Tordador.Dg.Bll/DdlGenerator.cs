/*
 * Writes a script of extended-property statements to a file. GenerateDdl has GeneratorFlow write
 * the whole text into an in-memory stream, flushes it, and then SaveFile copies it to Path
 * combined with FileName. ForeachCollectionAndWrite loads each object through DatabaseObjectLoader
 * before WriteLineEp writes the DDL of each of its extended properties, one per line.
 * GenerateForThisSchema decides whether a schema belongs in the output.
 */
namespace Tordador.Dg.Bll
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Text;

    using Tordador.Dg.Bo2;
    using Tordador.Dg.Cfg;

    /// <summary>
    /// Classe responsavel por converter as informações,
    /// organizando-as para posteriormente serem salvas
    /// </summary>
    public partial class DdlGenerator
    {
        #region Public Methods

        /// <summary>
        /// Gera o Ddl apartir dos parametros passados
        /// </summary>
        /// <param name="doc">parametros para gerar o Ddl</param>
        public void GenerateDdl(IDocSettings doc)
        {
            string fileName = Path.Combine(doc.Path, doc.FileName);
            // Because the text is buffered in memory, the target file is opened only after
            // generation finishes. A failure inside GeneratorFlow therefore leaves an existing
            // file unchanged.
            Stream stream = new MemoryStream();

            StreamWriter writer = new StreamWriter(stream, Encoding.Unicode);

            GeneratorFlow(writer, doc);
            // The flush is needed because otherwise text still held in the writer's buffer would
            // be missing when SaveFile reads the stream.
            writer.Flush();

            SaveFile(fileName, stream);
        }

        /// <summary>
        /// Percorre as coleções de propriedades extendidas de um banco e escreve em um stream.
        /// </summary>
        /// <param name="isEnable">variavel que informa se a coleção será percorrida ou não.</param>
        /// <param name="objects">coleçao de objetos do banco</param>
        /// <param name="writer">stream para escrever as linhas de comandos</param>
        private static void ForeachCollectionAndWrite(bool isEnable, ObservableCollection<IDatabaseObject> objects, StreamWriter writer)
        {
            // When isEnable is false the collection is not enumerated, so none of its objects is
            // loaded.
            if (isEnable)
            {
                foreach (IDatabaseObject databaseObject in objects)
                {                    
                    // Loading first ensures ExtendedProperties has been read from the database
                    // before it is written out. Objects that are already loaded cost no query.
                    DatabaseObjectLoader.Load(databaseObject);
                    WriteLineEp(writer, databaseObject);
                }
            }
        }

        /// <summary>
        /// Escreve no stream a string resultado de cada elemento da coleção 
        /// das propriedades extendidas de um objeto.
        /// </summary>
        /// <param name="writer">Stream para ser gravado</param>
        /// <param name="dbObject">Objeto que possui as propriedades extendidas</param>
        private static void WriteLineEp(StreamWriter writer, IDatabaseObject dbObject)
        {
            foreach (ExtendedProperty extProp in dbObject.ExtendedProperties)
            {
                string ddl = extProp.GetDdl();
                // A property whose GetDdl returns null or empty produces no line at all.
                if (!string.IsNullOrEmpty(ddl))
                {
                    writer.WriteLine(ddl);
                }
            }
        }

        /// <summary>
        /// Salva o arquivo de com o nome passado 
        /// o conteúdo da stream passado como parametro
        /// </summary>
        /// <param name="fileName">Nome do arquivo</param>
        /// <param name="stream">Stream a ser gravado</param>
        private static void SaveFile(string fileName, Stream stream)
        {
            // An existing file is truncated, so shorter output leaves no old text behind.
            // Otherwise a new file is created.
            FileMode mode = File.Exists(fileName) ? FileMode.Truncate : FileMode.Create;

            FileStream fileStream = File.Open(fileName, mode, FileAccess.Write);

            // After writing, the memory stream's position sits at its end. Rewinding it lets
            // ReadToEnd see all the text.
            stream.Seek(0, SeekOrigin.Begin);

            using (StreamWriter fileWriter = new StreamWriter(fileStream, Encoding.Unicode))
            {
                // The reader detects the Unicode byte order mark written by the first writer, and
                // the text is written to the file as Unicode again.
                using (StreamReader reader = new StreamReader(stream))
                {
                    fileWriter.Write(reader.ReadToEnd());
                    reader.Close();
                }

                fileWriter.Flush();
                fileWriter.Close();
            }

            fileStream.Close();
        }

        private static bool GenerateForThisSchema(IList<string> schemasForGenerate, string schemaName)
        {
            // A null list means no filter, so every schema is generated. An empty list matches no
            // schema.
            if (schemasForGenerate == null || schemasForGenerate.Contains(schemaName))
            {
                return true;
            }
            return false;
        }

        #endregion
    }
}
