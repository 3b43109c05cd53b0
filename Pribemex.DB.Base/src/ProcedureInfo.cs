using System.Collections.Generic;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// Immutable description of one routine; Parameters is held by reference, not copied.
    /// </summary>
    public class ProcedureInfo
    {
        /// <summary>
        /// Procedure name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// It is equivalent to (m_routineType=Procedure).
        /// </summary>
        public bool IsProcedure => RoutineType == DBObjectType.Procedure;

        /// <summary>
        /// The type of  DBObject.
        /// </summary>
        public DBObjectType RoutineType { get; }

        /// <summary>
        /// Procedure paramter schema.
        /// </summary>
        public IReadOnlyList<IParameterSchema> Parameters { get; }

        /// <summary>
        /// Placeholder with an empty name and no parameters, typed as a procedure so IsProcedure is
        /// true.
        /// </summary>
        public static ProcedureInfo Empty()
        {
            return new ProcedureInfo(string.Empty, DBObjectType.Procedure, new List<IParameterSchema>());
        }

        public ProcedureInfo(string name, DBObjectType routineType, IReadOnlyList<IParameterSchema> parameters)
        {
            Name = name;
            Parameters = parameters;
            RoutineType = routineType;
        }
    }
}
