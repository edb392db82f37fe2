using System;
using System.Collections.Generic;
using System.Linq;
using Jalvitor.OrgChart.Model;
using Jalvitor.OrgChart.Resources2;
using NCalc;

namespace Jalvitor.OrgChart.Evaluation
{
    /// <summary>
    /// Evaluates the configuration's rules. A rule is a condition in the form of a SQL where
    /// clause over the person's fields, e.g. "Department = 'Sales' and Title = 'Manager'".
    /// </summary>
    internal class EvaluationClient
    {
        /// <summary>
        /// The field names a root rule may compare, with the keys OrgChartCache.MatchesConditions
        /// knows them by.
        /// </summary>
        private static readonly Dictionary<string, string> ConditionKeys = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Id", NativeMemoryHelper.DecodePayloadString(3724) },
            { "Title", NativeMemoryHelper.DecodePayloadString(3732) },
            { "Department", NativeMemoryHelper.DecodePayloadString(3752) }
        };

        /// <summary>
        /// True when the rule holds for the person; an empty rule holds for everyone.
        /// </summary>
        public bool Matches(string rule, PersonInfo person)
        {
            if (string.IsNullOrEmpty(rule))
            {
                return true;
            }

            var expression = new Expression(rule);
            foreach (var property in typeof(PersonInfo).GetProperties().Where(x => x.PropertyType == typeof(string)))
            {
                expression.Parameters[property.Name] = property.GetValue(person, null) ?? string.Empty;
            }
            return Convert.ToBoolean(expression.Evaluate());
        }

        /// <summary>
        /// Reads a rule made of "Field = 'value'" comparisons joined by "and" into conditions for
        /// OrgChartCache.MatchesConditions. Any other form throws NotSupportedException.
        /// </summary>
        public Dictionary<string, string> GetConditions(string rule)
        {
            var conditions = new Dictionary<string, string>();
            AddConditions(NCalc.Factories.LogicalExpressionFactory.Create(rule), conditions);
            return conditions;
        }

        private static void AddConditions(LogicalExpression expression, Dictionary<string, string> conditions)
        {
            var binary = expression as BinaryExpression;
            if (binary != null && binary.Type == BinaryExpressionType.And)
            {
                AddConditions(binary.LeftExpression, conditions);
                AddConditions(binary.RightExpression, conditions);
                return;
            }

            var field = binary != null ? binary.LeftExpression as Identifier : null;
            var value = binary != null ? binary.RightExpression as ValueExpression : null;
            if (binary == null || binary.Type != BinaryExpressionType.Equal || field == null || value == null)
            {
                throw new NotSupportedException("Only \"Field = 'value'\" conditions joined by \"and\" can pick the root: " + expression);
            }

            string key;
            conditions[ConditionKeys.TryGetValue(field.Name, out key) ? key : field.Name] = Convert.ToString(value.Value);
        }
    }
}
