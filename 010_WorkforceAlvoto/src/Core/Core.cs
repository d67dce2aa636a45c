/*
 * Declares CallBack, a delegate that receives a total and a done count as UInt64 values and
 * returns an int.
 */
using System;

namespace Workforce.Alvoto.Core
{
    public delegate int CallBack(UInt64 nTotal, UInt64 nDone);
}
