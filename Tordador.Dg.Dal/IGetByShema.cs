/*
 * Declares one lookup of database objects by an object type of type object, an optional shipped
 * flag and a list of schemas.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Tordador.Dg.Bo2;

namespace Tordador.Dg.Dal
{
    public interface IGetByShema
    {
        ObservableCollection<IDatabaseObject> GetByShema(object tableType,
            bool? isMsShipped, List<Schema> schemas);
    }
}
