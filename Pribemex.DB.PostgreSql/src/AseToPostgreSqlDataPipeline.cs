/*
 * Supplies a data pipeline into PostgreSQL that takes its column-type table from the ASE type
 * mapper and forwards type-name lookups to the shared base-class routine.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    internal class AseToPostgreSqlDataPipeline : DataPipelineBase, IDataPipeline
    {
        public AseToPostgreSqlDataPipeline(IDBDriver destinationDriver)
            : base(destinationDriver)
        {
        }

        public int GetMappingTypeName(string typeName, out string mappingTypeName)
        {
            return base.DoGetMappingTypeName(typeName, out mappingTypeName);
        }

        /// <summary>
        /// Returns the ASE table unchanged; lookups use whatever comparer that table was built
        /// with.
        /// </summary>
        protected override IReadOnlyDictionary<string, string> CreateTypeMapper()
        {
            return CreateAseTypeMapper();
        }
    }
}
