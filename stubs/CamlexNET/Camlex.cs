// Stands in for CamlexNET: the query interfaces CamlHelper compiles against.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace CamlexNET
{
    public static class Camlex
    {
    }
}

namespace CamlexNET.Interfaces
{
    public interface IQuery
    {
    }

    public interface IQueryEx
    {
        IQuery Where(Expression<Func<Microsoft.SharePoint.SPListItem, bool>> expr);
        string ViewFields(IEnumerable<string> titles);
    }
}
