/*
 * One trait entry with a display type, a trait type and a text value; boolean traits are stored as
 * the words Yes and No.
 */
using System;
namespace RaldaVio.Bundles
{
    [Serializable]
    public class AttributeDTO
    {
        public string Display_type;
        public string Trait_type;
        public string Value;
        
        public AttributeDTO()
        {
            this.Display_type = string.Empty;
            this.Trait_type = string.Empty;
            this.Value = string.Empty;
        }

        /// <summary>
        /// Leaves Value unassigned; the overloads that chain to this constructor assign it.
        /// </summary>
        public AttributeDTO(string display_type, string trait_type)
        {
            this.Display_type = display_type;
            this.Trait_type = trait_type;
        }

        public AttributeDTO(string display_type, string trait_type, string value): this(display_type, trait_type)
        {
            this.Value = value;
        }

        public AttributeDTO(string display_type, string trait_type, bool value) : this(display_type, trait_type)
        {
            this.SetValue(value);
        }

        /// <summary>
        /// Matches by substring, so "Yes" reads true while "No" or empty text reads false.
        /// </summary>
        public bool GetValue()
        {
            return (this.Value.Contains("Yes")) ? true : false;
        }

        public void SetValue(bool value)
        {
            this.Value = (value) ? "Yes" : "No";
        }
    }
}
