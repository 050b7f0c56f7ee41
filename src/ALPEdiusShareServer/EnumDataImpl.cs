/*
 * Forward cursor over an Array, starting before the first element. MoveNext steps forward and
 * reports whether the position is in range. GetCurrent returns that element as IALPData, or null
 * when the element is of another type.
 */
using System;

namespace ALPEdiusShareServer
{
    class EnumDataImpl : IEnumData
    {
        private Array m_arr;
        internal EnumDataImpl(Array arr)
        {
            m_arr = arr;
        }
        private int m_n = -1;
        public bool MoveNext()
        {
            return (++m_n < m_arr.Length);
        }
        public IALPData GetCurrent()
        {
            object o = m_arr.GetValue(m_n);
            return o as IALPData;
        }
        public void Reset()
        {
            m_n = -1;
        }
    }
}
