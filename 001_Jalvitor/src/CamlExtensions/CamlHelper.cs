/*
 * Builds a CAML query string by getting view fields and a where clause from a Camlex query object
 * and wrapping both in one Query element.
 */
using CamlexNET;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace CamlExtensions
{
    internal static class CamlHelper
    {
        public static string ToCamlQuery(this CamlexNET.Interfaces.IQueryEx e,
                Expression<Func<Microsoft.SharePoint.SPListItem, bool>> whereExpr,
                IEnumerable<string> viewFieldsCollection)
        {
            var queryFormat = @"<Query>{0}{1}</Query>";
            var innerPredicate = e.Where(whereExpr).ToString();
            var viewFields = e.ViewFields(viewFieldsCollection);
            // The view-fields fragment goes first and the predicate second.
            return string.Format(queryFormat, viewFields, innerPredicate);
        }
    }
}
