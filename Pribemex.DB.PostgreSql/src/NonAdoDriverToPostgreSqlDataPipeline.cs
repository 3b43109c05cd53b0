/*
 * Builds a pipeline into PostgreSQL for the NonAdoDriver source. Its type table merges the ASE and
 * SQL Anywhere tables, and type-name lookups go to the base-class routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    internal class NonAdoDriverToPostgreSqlDataPipeline : DataPipelineBase, IDataPipeline
    {
        public NonAdoDriverToPostgreSqlDataPipeline(IDBDriver destinationDriver)
            : base(destinationDriver)
        {
        }

        protected override IReadOnlyDictionary<string, string> CreateTypeMapper()
        {
            // Copied into a case-insensitive dictionary so the duplicate check below ignores case,
            // whatever comparer the ASE table uses.
            var mapper = CreateAseTypeMapper().ToDictionary(
                x => x.Key,
                x => x.Value,
                StringComparer.OrdinalIgnoreCase);

            foreach (var item in CreateSqlAnywhereTypeMapper())
            {
                // ASE entries win. A SQL Anywhere key already present in any casing is skipped, so
                // Add never throws on a duplicate.
                if (!mapper.ContainsKey(item.Key))
                {
                    mapper.Add(item.Key, item.Value);
                }
            }

            return mapper;
        }

        public int GetMappingTypeName(string typeName, out string mappingTypeName)
        {
            return base.DoGetMappingTypeName(typeName, out mappingTypeName);
        }
    }
}
