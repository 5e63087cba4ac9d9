/*
 * Event data carrying a single settable boolean result.
 */
using System;

namespace Centurion_v1._0.Design.Prompts
{
    public class CustomEventArgs : EventArgs
    {
        public bool Result { get; set; }
    }
}
