/*
 * Attribute attaching an interface address string to whatever it decorates.
 */
using System;

namespace SyreBex.Service
{
    public class InterfaceDescriptionType : Attribute
    {
        private string interfaceAddress;

        public string InterfaceAddress { get => interfaceAddress; set => interfaceAddress = value; }
    }
}
