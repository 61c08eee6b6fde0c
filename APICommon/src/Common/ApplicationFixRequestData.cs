/*
 * Serializable request carrying a single application fix code string.
 */
using System;
namespace APICommon.Common
{
    [Serializable()]
    public class ApplicationFixRequestData
    {
        public string Code;
    }
}
