/*
 * Event data that carries one integer Month value as a public field.
 */
using System;
 

namespace Alritec.Fwkp.Fpkj.Form.FPCX
{
    public class MonthChangeEventArgs : EventArgs
    {
        public int Month;
    }
}
