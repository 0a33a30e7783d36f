/*
 * Maps a custom configuration section onto typed objects: the section holds a sender element with
 * server, port, email and optional credentials, and a receiver element with a list of mail
 * addresses and an RTX username. Each property reads and writes the base indexer under a constant
 * name, which must match the XML attribute or element name. The framework builds this tree when
 * Instance calls ConfigurationManager.GetSection. It creates each mail entry through
 * CreateNewElement and keys it by address.
 */
using System.Configuration;

namespace MessageConfig.Config
{
    public class MessageSection : ConfigurationSection
    {
        /// <summary>
        /// These constants are shared by the attributes and the base indexer calls below, so each
        /// name is written once. They are the element names expected inside the section and are
        /// matched case-sensitively.
        /// </summary>
        internal const string SenderElementPropertyName = "senderElement";
        internal const string ReceiverElementPropertyName = "receiverElement";
        /// <summary>
        /// Optional, so a section without a sender element still loads.
        /// </summary>
        [ConfigurationProperty(MessageSection.SenderElementPropertyName, IsDefaultCollection = false, IsRequired = false)]
        public Sender SenderElement
        {
            get 
            {
                return (Sender)base[MessageSection.SenderElementPropertyName];
            }
            set
            {
                base[MessageSection.SenderElementPropertyName] = value;
            }
        }

        [ConfigurationProperty(MessageSection.ReceiverElementPropertyName, IsDefaultCollection = false, IsRequired = false)]
        public Receiver ReceiverElement
        {
            get
            {
                return (Receiver)base[MessageSection.ReceiverElementPropertyName];
            }
            set
            {
                base[MessageSection.ReceiverElementPropertyName] = value;
            }
        }

        /// <summary>
        /// Name passed to GetSection; it must equal the name under which the section is registered
        /// in the configuration file.
        /// </summary>
        internal const string MessageSectionSectionName = "messageSection";

        /// <summary>
        /// Calls GetSection on each access. The as cast yields null when the section is absent or
        /// is registered with another type, so callers get null rather than an exception.
        /// </summary>
        public static MessageSection Instance
        {
            get
            {
                return ConfigurationManager.GetSection(MessageSectionSectionName) as MessageSection;
            }
        }

        internal const string XmlnsPropertyName = "xmlns";
        /// <summary>
        /// Declaring xmlns lets the section element carry a namespace attribute; without it the
        /// framework rejects the attribute as unrecognized and loading fails.
        /// </summary>
        [ConfigurationProperty(MessageSection.XmlnsPropertyName,IsDefaultCollection=false,IsRequired=false)]
        public string Xmlns
        {
            get
            {
                return (string)(base[XmlnsPropertyName]);
            }
        }
    }

    /// <summary>
    /// When a sender element is present, loading fails with a configuration error if server, port
    /// or email is missing, while username and password may be left out.
    /// </summary>
    public class Sender : ConfigurationElement
    {
        internal const string serverPropertyName = "server";
        internal const string portPropertyName = "port";
        internal const string emailPropertyName = "email";
        internal const string usernamePropertyName = "username";
        internal const string passwordPropertyName = "password";

        [ConfigurationProperty(Sender.serverPropertyName, IsDefaultCollection = false, IsRequired = true)]
        public string server
        {
            get
            {
                return (string)base[Sender.serverPropertyName];
            }
            set
            {
                base[Sender.serverPropertyName] = value;
            }
        }

        /// <summary>
        /// The framework converts the attribute text to int before this cast, so a non-numeric
        /// value such as port="abc" fails during loading.
        /// </summary>
        [ConfigurationProperty(Sender.portPropertyName, IsDefaultCollection = false, IsRequired = true)]
        public int port
        {
            get
            {
                return (int)base[Sender.portPropertyName];
            }
            set
            {
                base[Sender.portPropertyName] = value;
            }
        }

        [ConfigurationProperty(Sender.emailPropertyName, IsDefaultCollection = false, IsRequired = true)]
        public string email
        {
            get
            {
                return (string)base[Sender.emailPropertyName];
            }
            set
            {
                base[Sender.emailPropertyName] = value;
            }
        }

        [ConfigurationProperty(Sender.usernamePropertyName, IsDefaultCollection = false, IsRequired = false)]
        public string username
        {
            get
            {
                return (string)base[Sender.usernamePropertyName];
            }
            set
            {
                base[Sender.usernamePropertyName] = value;
            }
        }

        [ConfigurationProperty(Sender.passwordPropertyName, IsDefaultCollection = false, IsRequired = false)]
        public string password
        {
            get
            {
                return (string)base[Sender.passwordPropertyName];
            }
            set
            {
                base[Sender.passwordPropertyName] = value;
            }
        }
    }

    /// <summary>
    /// Groups the receiving side: a collection of mail addresses and a single RTX element, both
    /// optional.
    /// </summary>
    public class Receiver : ConfigurationElement
    {
        internal const string MailCollectionPropertyName = "mailCollection";
        internal const string RTXElementPropertyName = "rTXElement";

        [ConfigurationProperty(Receiver.MailCollectionPropertyName,IsDefaultCollection=false,IsRequired=false)]
        public Mails MailCollection
        {
            get
            {
                return (Mails)base[Receiver.MailCollectionPropertyName];
            }
            set
            {
                base[Receiver.MailCollectionPropertyName] = value;
            }
        }

        [ConfigurationProperty(Receiver.RTXElementPropertyName, IsDefaultCollection = false, IsRequired = false)]
        public RTX RTXElement
        {
            get
            {
                return (RTX)base[Receiver.RTXElementPropertyName];
            }
            set
            {
                base[Receiver.RTXElementPropertyName] = value;
            }
        }
    }

    /// <summary>
    /// Basic map collection: entries appear directly as mail child elements, without add, remove or
    /// clear tags, and each is keyed by its address.
    /// </summary>
    [ConfigurationCollection(typeof(Mail), CollectionType = ConfigurationElementCollectionType.BasicMapAlternate, AddItemName = Mails.MailPropertyName)] 
    public class Mails : ConfigurationElementCollection
    {
        internal const string MailPropertyName = "mail";
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMapAlternate;
            }
        }

        protected override string ElementName
        {
            get
            {
                return Mails.MailPropertyName;
            }
        }

        /// <summary>
        /// Tells the parser which child elements are entries; only an exact "mail" name matches.
        /// </summary>
        protected override bool IsElementName(string elementName)
        {
            return elementName == Mails.MailPropertyName;
        }

        /// <summary>
        /// Key used by BaseAdd and BaseRemove to identify an entry; because address is required,
        /// every parsed entry has one.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((Mail)element).address;
        }

        /// <summary>
        /// The framework calls this for each mail child element and then fills the new element from
        /// its attributes.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new Mail();
        }

        internal const string MailElementPropertyName = "mailElement";
        /// <summary>
        /// A separate mailElement property of the collection element, not one of the entries
        /// reached through the indexer or enumeration.
        /// </summary>
        [ConfigurationProperty(Mails.MailElementPropertyName, IsDefaultCollection = false, IsRequired = false)]
        public Mail MailElement
        {
            get
            {
                return (Mail)base[Mails.MailElementPropertyName];
            }
            set
            {
                base[Mails.MailElementPropertyName] = value;
            }
        }

        public Mail this[int index]
        {
            get
            {
                return (Mail)(BaseGet(index));
            }
        }

        public void Add(Mail mail)
        {
            this.BaseAdd(mail); 
        }

        /// <summary>
        /// Looks the entry up by address, so any Mail carrying the same address removes the stored
        /// one; mail itself must not be null.
        /// </summary>
        public void Remove( Mail mail)
        {
            this.BaseRemove(mail.address);
        }
    }

    public class Mail : ConfigurationElement
    {
        internal const string addressPropertyName = "address";

        [ConfigurationProperty(Mail.addressPropertyName, IsDefaultCollection = false, IsKey = true, IsRequired=true)]
        public string address
        {
            get
            {
                return (string)base[Mail.addressPropertyName];
            }
            set
            {
                base[Mail.addressPropertyName] = value;
            }
        }
    }

    public class RTX : ConfigurationElement
    {
        internal const string usernamePropertyName = "username";

        /// <summary>
        /// Required key, so an rTXElement present without a username attribute fails to load.
        /// </summary>
        [ConfigurationProperty(RTX.usernamePropertyName, IsDefaultCollection = false, IsKey = true, IsRequired = true)]
        public string username
        {
            get
            {
                return (string)base[RTX.usernamePropertyName];
            }
            set
            {
                base[RTX.usernamePropertyName] = value;
            }
        }
    }
}
