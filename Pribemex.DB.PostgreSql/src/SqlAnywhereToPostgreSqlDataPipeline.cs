/*
 * Supplies a data pipeline into PostgreSQL that takes its column-type table from the SQL Anywhere
 * type mapper and forwards type-name lookups to the shared base-class routine.
 */
using System.Collections.Generic;
using System.Data.Common;
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    internal class SqlAnywhereToPostgreSqlDataPipeline : DataPipelineBase, IDataPipeline
    {
        public SqlAnywhereToPostgreSqlDataPipeline(IDBDriver destinationDriver)
            : base(destinationDriver)
        {
        }

        public int GetMappingTypeName(string typeName, out string mappingTypeName)
        {
            return base.DoGetMappingTypeName(typeName, out mappingTypeName);
        }

        /// <summary>
        /// Returns the SQL Anywhere table unchanged, with no ASE entries added.
        /// </summary>
        protected override IReadOnlyDictionary<string, string> CreateTypeMapper()
        {
            return CreateSqlAnywhereTypeMapper();
        }
    }
}
