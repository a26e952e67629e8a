using System.Collections.Generic;

namespace PRIRONOR.Lars3.Balance.BaseClasses.TypeData
{
    /// <summary>
    /// A type data element: the text commands that load it onto the balance.
    /// </summary>
    public class TypeDataElement
    {
        public TypeDataElement(TypeDataElementType type, string number, IEnumerable<string> commands)
        {
            Type = type;
            Number = number;
            Commands = commands;
        }

        public TypeDataElementType Type { get; }

        /// <summary>
        /// The part of the type data number that selects this element.
        /// </summary>
        public string Number { get; }

        public IEnumerable<string> Commands { get; }
    }
}
