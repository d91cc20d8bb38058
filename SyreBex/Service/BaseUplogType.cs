/*
 * Attribute carrying an UpLogType, which InterfaceTraceID reads to pick a trace id.
 */
using System;
using SyreBex.Common.Enum;

namespace SyreBex.Service
{
    public class BaseUplogType : Attribute
    {
        private UpLogType upLogType;

        public UpLogType UpLogType { get => upLogType; set => upLogType = value; }
    }
}
