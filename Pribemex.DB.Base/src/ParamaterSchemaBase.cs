/*
 * Immutable description of one parameter: a constructor sets every value once, and the
 * IParameterSchema getters read them back.
 */
using System.Data;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Base
{
    public class ParamaterSchemaBase: IParameterSchema
    {
        /// <summary>
        /// Chains to the full constructor with isDefinedName true, so only the nine-argument form
        /// can store false for DefinedName().
        /// </summary>
        public ParamaterSchemaBase(int iPosition, string strName, ParameterDirection direction, string strTypeName, int bytPrecision,
            int bytScale, int iLength, object objDefaultValue) : this(iPosition, strName, direction, strTypeName, bytPrecision, bytScale, iLength, objDefaultValue, true)
        {
        }

        public ParamaterSchemaBase(int iPosition, string strName, ParameterDirection direction, string strTypeName, int bytPrecision,
            int bytScale, int iLength, object objDefaultValue, bool isDefinedName)
        {
            Name = strName;
            Scale = bytScale;
            Length = iLength;
            TypeName = strTypeName;
            Position = iPosition;
            Direction = direction;
            // Precision, scale and length are stored as given, with no range or sign check.
            Precision = bytPrecision;
            DefaultValue = objDefaultValue;
            IsDefinedName = isDefinedName;
        }

        private string Name { get; }

        private string TypeName { get; }

        private bool IsDefinedName { get; }

        private int Scale { get; }

        private int Precision { get; }

        private int Length { get; }

        private int Position { get; }

        private object DefaultValue { get; }

        private ParameterDirection Direction { get; }


        public object GetDefaultValue()
        {
            // Returns the object given to the constructor as is, which may be null.
            return DefaultValue;
        }

        public int GetDirection()
        {
            // Casts the System.Data.ParameterDirection enum to its int value: Input 1, Output 2,
            // InputOutput 3, ReturnValue 6.
            return (int)Direction;
        }

        public int GetLength()
        {
            return Length;
        }

        public string GetName()
        {
            return Name;
        }

        public int GetPosition()
        {
            return Position;
        }

        public int GetPrecision()
        {
            return Precision;
        }

        public int GetScale()
        {
            return Scale;
        }

        public string GetTypeName()
        {
            return TypeName;
        }

        public bool DefinedName()
        {
            return IsDefinedName;
        }
    }
}
