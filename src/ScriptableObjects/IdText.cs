/*
 * Serializable pairing of a string id with a LocalizedText value.
 */
using Classes;
using System;

namespace ScriptableObjects
{
    [Serializable]
    public struct IdText
    {
        public string id;
        public LocalizedText text;
    }
}
