/*
 * Base node of a customer report tree. Each item holds an id, a title, a value with its value
 * type, a string metadata dictionary and an ordered list of children, plus a parent reference set
 * when it is added as a child. Children can be found by position, by exact id or by id substring.
 * Output goes through a pluggable IReportItemSerializer: every constructor installs the null
 * serializer, setSerializer replaces it, and serialize hands the item and the stream to it.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Linq;

using PRIRONOR.Lars3.CustomerReportFunctions.Interfaces;

using PRIRONOR.Lars3.CustomerReportGenerators.StdSerializer;

namespace PRIRONOR.Lars3.CustomerReportFunctions.CustomerReportItems
{
    [Serializable]
    public abstract class CustomerReportItem : ICustomerReportItem
    {
        /// <summary>
        /// The two keys that isMetaDataValid accepts; BorderKey is public and can be used outside
        /// the class.
        /// </summary>
        private const string ParentKey = "Ref";
        public const string BorderKey = "border";

        private string m_Title;
        private string m_Value;

        /// <summary>
        /// Children keep their insertion order, which is the order getChild indexes into.
        /// </summary>
        private readonly List<ICustomerReportItem> m_Children;

        private ICustomerReportItem m_Parent;

        private string m_ItemId;

        private EValueType m_ValueType;

        private readonly IDictionary<string, string> m_ItemMetaData;

        private IReportItemSerializer m_Serializer;

        /// <summary>
        /// All four constructors set the same defaults and differ only in which of id, title and
        /// value they take, so a new field must be initialised in each of them.
        /// </summary>
        protected CustomerReportItem()
        {
            this.m_Title = "";
            this.m_Value = "";
            this.m_ItemId = "";
            this.m_Children = new List<ICustomerReportItem>();
            this.m_Parent = null;
            this.m_ValueType = EValueType.Empty;
            m_ItemMetaData = new Dictionary<string, string>();
            this.m_Serializer = StdSerializerProvider.getNullSerializer();
        }

        public CustomerReportItem(string InItemId)
        {
            this.m_Title = "";
            this.m_Value = "";
            this.m_ItemId = InItemId;
            this.m_Children = new List<ICustomerReportItem>();
            this.m_Parent = null;
            this.m_ValueType = EValueType.Empty;
            m_ItemMetaData = new Dictionary<string, string>();
            this.m_Serializer = StdSerializerProvider.getNullSerializer();
        }

        public CustomerReportItem(string InItemId, string inTitle)
        {
            this.m_Title = inTitle;
            this.m_Value = "";
            this.m_ItemId = InItemId;
            this.m_Children = new List<ICustomerReportItem>();
            this.m_Parent = null;
            this.m_ValueType = EValueType.Empty;
            m_ItemMetaData = new Dictionary<string, string>();
            this.m_Serializer = StdSerializerProvider.getNullSerializer();
        }

        public CustomerReportItem(string InItemId, string inTitle, string inValue)
        {
            this.m_Title = inTitle;
            this.m_Value = inValue;
            this.m_ItemId = InItemId;
            this.m_Children = new List<ICustomerReportItem>();
            this.m_Parent = null;
            this.m_ValueType = EValueType.Empty;
            m_ItemMetaData = new Dictionary<string, string>();
            this.m_Serializer = StdSerializerProvider.getNullSerializer();
        }

        /// <summary>
        /// The finalizer only resets scalar fields and the serializer; children and metadata are
        /// left untouched.
        /// </summary>
        ~CustomerReportItem()
        {
            this.m_Title = "";
            this.m_Value = "";
            this.m_ItemId = "";
            this.m_Parent = null;
            this.m_ValueType = EValueType.Empty;
            this.m_Serializer = null;
        }

        public virtual string getItemId()
        {
            return m_ItemId;
        }

        public virtual int getNoOfChildren()
        {
            return this.m_Children.Count;
        }

        public virtual void addChild(ref ICustomerReportItem inChild)
        {
            // A null child is ignored. The child's private m_Parent can be set here because it is
            // the same class, so after the call the child's getParent returns this item. The ref
            // parameter is not reassigned.
            if (inChild != null)
            {
                this.m_Children.Add(inChild);
                (inChild as CustomerReportItem).m_Parent = this;
            }
        }

        /// <summary>
        /// Sets only the child's side of the link; unlike addChild, it does not add the item to the
        /// parent's children.
        /// </summary>
        public void setParent(CustomerReportItem inParent)
        {
            m_Parent = inParent;
        }

        public virtual ICustomerReportItem getChild(int inIndex)
        {
            // With three children, getChild(3) and getChild(-1) both return null instead of
            // throwing.
            if ((this.m_Children.Count > inIndex) && (inIndex >= 0))
            {
                return this.m_Children.ElementAt(inIndex);
            }

            return null;
        }

        public virtual ICustomerReportItem getChildById(string ItemId)
        {
            // Searches direct children only and returns the first whose id equals ItemId exactly,
            // or null if none does.
            foreach (ICustomerReportItem child in m_Children)
            {
                if (child.getItemId() == ItemId)
                {
                    return child;
                }
            }

            return null;
        }

        public virtual List<ICustomerReportItem> getChildrenWhereIdContains(string idPart)
        {
            // A null or empty search returns null, while a search with no match returns an empty
            // list. With children "row1", "row2" and "total", the search "row" returns the first
            // two.
            if ((idPart == null) || (idPart.Length == 0))
            {
                return null;
            }

            List<ICustomerReportItem> list = new List<ICustomerReportItem>();
            foreach (ICustomerReportItem m_Child in m_Children)
            {
                if (m_Child.getItemId().Contains(idPart))
                {
                    list.Add(m_Child);
                }
            }

            return list;
        }

        public ICustomerReportItem getParent()
        {
            return m_Parent;
        }

        public string getValue()
        {
            return this.m_Value;
        }

        public string getTitle()
        {
            return this.m_Title;
        }

        public string getTitleAndValueAsOneString(string TitleValueSeperator)
        {
            // Title and value must be non-null; trimming affects only the result. Title " Size ",
            // value "4" and separator ": " give "Size: 4". An empty title gives "4", an empty
            // value gives "Size", and both empty give "".
            string title = this.m_Title.Trim();
            string value = this.m_Value.Trim();
            string titleAndValue;
            if (title.Length > 0)
            {
                if (value.Length > 0)
                {
                    titleAndValue = title + TitleValueSeperator + value;
                }
                else
                {
                    titleAndValue = title;
                }
            }
            else
            {
                titleAndValue = value;
            }

            return titleAndValue;
        }

        public void setItemId(string inItemId)
        {
            this.m_ItemId = inItemId;
        }

        public void setTitle(string inTitle)
        {
            this.m_Title = inTitle;
        }

        public void setValue(string inValue)
        {
            this.m_Value = inValue;
        }

        public EValueType getValueType()
        {
            return m_ValueType;
        }

        public void setValueType(EValueType inValueType)
        {
            this.m_ValueType = inValueType;
        }

        public string getValueTypeAsString()
        {
            return EValueTypeStringConverter.convertToStdString(this.m_ValueType);
        }

        public void setSerializer(IReportItemSerializer ioSerializer)
        {
            // A null argument is ignored and the previous serializer stays.
            if (ioSerializer != null)
            {
                this.m_Serializer = ioSerializer;
            }
        }

        public virtual bool serialize(string Prefix, string Postfix, ref StreamWriter ioStream)
        {

            // With no serializer, a warning line is written to the stream and false is returned;
            // otherwise the serializer's own result is returned.
            if (this.m_Serializer == null)
            {
                ioStream.WriteLine("WARNING: " + GetType().Name + " Serializer is missing!");
                return false;
            }

            return this.m_Serializer.serialize(this, Prefix, Postfix, ref ioStream);
        }

        /// <summary>
        /// Unlike the string overload, this one also sets the type: setValue(42) stores "42" with
        /// type IntNumber.
        /// </summary>
        public void setValue(int inValue)
        {
            this.m_Value = inValue.ToString();
            this.m_ValueType = EValueType.IntNumber;
        }

        public virtual string getClassName()
        {
            return GetType().Name;
        }

        public virtual bool hasTitle()
        {
            if (0 < this.m_Title.Length)
            {
                return true;
            }

            return false;
        }

        public virtual bool hasValue()
        {
            // An item counts as having a value when the text is non-empty, or when its type is
            // Text even if the text is empty.
            if (0 < this.m_Value.Length)
            {
                return true;
            }

            if (this.m_ValueType == EValueType.Text)
            {
                return true;
            }

            return false;
        }

        public virtual bool hasChildren()
        {
            if (getNoOfChildren() == 0)
            {
                return false;
            }

            return true;
        }

        public IDictionary<string, string> getMetaData()
        {
            return m_ItemMetaData;
        }

        public string getMetaDataValue(string key)
        {
            // A missing key yields "", which cannot be told apart from a stored empty value.
            if (!m_ItemMetaData.TryGetValue(key, out var value))
            {
                value = "";
            }

            return value;
        }

        public void addMetaData(string key, string value)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key; replaceMetaData
            // overwrites instead.
            m_ItemMetaData.Add(key, value);
        }

        protected void replaceMetaData(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Any existing entry is removed first, so the key never ends up duplicated.
            if (m_ItemMetaData.TryGetValue(key, out _))
            {
                m_ItemMetaData.Remove(key);
            }

            // Only a non-empty value is stored again, so replaceMetaData("border", "") deletes the
            // key.
            if (0 != value?.Length)
            {
                m_ItemMetaData.Add(key, value);
            }
        }

        protected virtual bool isMetaDataValid(string key, string value)
        {
            // Only the two known keys are valid; the value is not examined.
            if (key.Equals(ParentKey))
            {
                return true;
            }

            if (key.Equals(BorderKey))
            {
                return true;
            }

            return false;
        }
    }
}
