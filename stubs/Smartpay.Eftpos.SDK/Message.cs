// Stands in for Smartpay's SDK, which can't be had here: see README.md.
namespace Smartpay.Eftpos.SDK
{
    using System.Collections.Generic;

    public class Message
    {
        private readonly IDictionary<string, string> fields;

        public Message(IDictionary<string, string> fields)
        {
            this.fields = fields;
        }

        public string this[MessageField field]
        {
            get
            {
                string value;
                return this.fields.TryGetValue(field.ToString(), out value) ? value : "";
            }
        }
    }
}
