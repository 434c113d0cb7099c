using System;
using System.Runtime.InteropServices;

namespace Print.Application.Models
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CupsDestT
    {
        public nint name;               /*  Printer name */
        public nint instance;           /*  Local instance name or NULL */
        public int is_default;          /*  Is this printer the default? */
        public int num_options;         /*  Number of options */
        public nint options;            /*  Options */
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct CupsOptionT
    {
        public nint name;               /*  Name of option */
        public nint value;              /*  Value of option */
    };

}
