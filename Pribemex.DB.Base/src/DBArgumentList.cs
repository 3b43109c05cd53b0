/*
 * Holds an ordered list of database argument values and turns it into a plain object array.
 * Arguments are appended one at a time with AddArgument, or the whole list is replaced from
 * parallel value and type arrays with AddArray. ToArray unwraps each entry through GetValue.
 */
using System;
using System.Collections.Generic;

namespace Pribemex.DB.Base
{
    public class DBArgumentList : IDBArgumentList
    {
        private List<IDBValue> m_argumentList = null;

        public DBArgumentList()
        {
            m_argumentList = new List<IDBValue>();
        }

        public void AddArgument(IDBValue csValue)
        {
            if (m_argumentList != null)
            {
                m_argumentList.Add(csValue);
            }
        }

        public IDBValue GetArgument(int index)
        {
            IDBValue retValue = null;
            // An index outside 0 to count-1 returns null instead of throwing; for example, index 3
            // on a three-item list gives null.
            if (m_argumentList != null &&
                index >= 0 &&
                index < GetCount())
            {
                retValue = m_argumentList[index];
            }
            return retValue;
        }

        public int GetCount()
        {
            int retCount = 0;
            
            if (m_argumentList != null)
            {
                retCount = m_argumentList.Count;
            }

            return retCount;
        }

        public void Reset()
        {
            if (m_argumentList != null)
            {
                int nargs = GetCount();
                if (nargs > 0)
                {
                    for (int i = 0; i < nargs; i++)
                    {
                        m_argumentList[i] = null;
                    }
                }
                m_argumentList.Clear();
            }
        }

        public object[] ToArray()
        {
            object[] retObjectArr = null;
            if (m_argumentList != null && m_argumentList.Count > 0)
            {
                retObjectArr = new object[m_argumentList.Count];
                for (int i = 0; i < m_argumentList.Count; i++)
                {
                    IDBValue curPBValue = m_argumentList[i];
                    // A null entry leaves its array slot null, so positions still line up with
                    // argument indexes.
                    if (curPBValue != null)
                    {
                        retObjectArr[i] = curPBValue.GetValue();
                    }
                }
            }
            else
            {
                // An empty list gives a zero-length array, never null, so callers can pass the
                // result on without a null check.
                retObjectArr = new object[0];
            }

            return retObjectArr;
        }

        public void AddArray(object[] arrParam, Type[] arrType)
        {
            if (m_argumentList != null)
            {
                // Clearing first means AddArray replaces the earlier arguments rather than adding
                // to them.
                m_argumentList.Clear();
                for (int i = 0; i < arrParam.Length; i++)
                {
                    IDBValue csValue = new DBValue();
                    csValue.SetValue(arrParam[i]);
                    // arrType[i] is read only when arrParam[i] is null, so the type array needs
                    // entries only at the positions that hold null values.
                    if (arrParam[i] == null)
                    {
                        csValue.SetCSType(arrType[i]);
                    }
                    m_argumentList.Add(csValue);
                }
            }
        }
    }
}
