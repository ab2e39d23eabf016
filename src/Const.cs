/*
 * Holds static tables and link strings for the UI: the selectable interface languages, one support
 * contact per country, and the web and social-media addresses. The nested Language and Contact
 * classes are plain holders whose constructors copy their arguments into public fields. Nothing
 * here looks up or checks entries, so readers take them straight from the arrays.
 */
namespace ViSTATION
{
    class Const
    {
        /// <summary>
        /// Ids are two-letter language codes, the same form Preferences.LanguageCode falls back to
        /// through TwoLetterISOLanguageName. Each Name is written in its own language, so it reads
        /// correctly whatever language is active.
        /// </summary>
        public static Language[] LanguageList = new Language[]
        {
            new Language("de", "Deutsch"),
            new Language("en", "English"),
            new Language("fr", "Français"),
            new Language("zh", "简体中文"),
        };

        /// <summary>
        /// Id is the country code; the email and phone values are not unique, since Slovakia reuses
        /// the Czech contact and Ireland the British one, so they cannot serve as keys.
        /// </summary>
        public static Contact[] ContactList = new Contact[]
        {
            //Country code must be the ISO-3166 standard - https://de.wikipedia.org/wiki/ISO_3166-1
            new Contact("de", "Deutschland", "support@company-de.example", "+49 555 0100 01"),
            new Contact("be", "Belgium", "info@company-be.example", "+32 555 0100 02"),
            new Contact("cz", "Czech Republic", "info@company-cz.example", "+420 555 0100 03"),
            new Contact("sk", "Slovakia", "info@company-cz.example", "+420 555 0100 03"),
            new Contact("dk", "Denmark", "info@company-dk.example", "+45 555 0100 04"),
            new Contact("es", "Spain", "info@company-es.example", "+34 555 0100 05"),
            new Contact("fr", "France", "info@company-fr.example", "+33 555 0100 06"),
            new Contact("gb", "Great Britain", "info@company-uk.example", "+44 555 0100 07"),
            new Contact("ie", "Ireland", "info@company-uk.example", "+44 555 0100 07"),
            new Contact("it", "Italy", "info@company-it.example", "+39 555 0100 08"),
            new Contact("hu", "Hungary", "info@company-hu.example", "+36 555 0100 09"),
            new Contact("nl", "Netherlands", "info@company-nl.example", "+31 555 0100 10"),
            new Contact("pl", "Poland", "info@company-pl.example", "+48 555 0100 11"),
            new Contact("ru", "Russia", "info@company-ru.example", "+7 555 0100 12"),
            new Contact("pt", "Portugal", "info@company-pt.example", "+351 555 0100 13"),
            new Contact("fi", "Finland", "info@company-fi.example", "+358 555 0100 14"),
            new Contact("ae", "United Arab Emirates", "info@company-ae.example", "+971 555 0100 15"),
            new Contact("cn", "China", "info@company-cn.example", "+86 555 0100 16")
        };

        /// <summary>
        /// Unlike the other four links this one has no scheme prefix, and it reaches
        /// Utils.OpenWebsite unchanged.
        /// </summary>
        public static string url___find_us_on___website = "www.company.example";
        public static string url___find_us_on___youtube = "https://www.youtube.com/channel/example-channel";
        public static string url___find_us_on___linked_in = "https://www.linkedin.com/company/example-company/";
        public static string url___find_us_on___xing = "https://www.xing.com/companies/example-company";
        public static string url___find_us_on___facebook = "http://www.facebook.com/ExampleCompany";

        public class Language
        {
            public string Id;
            public string Name;

            public Language(string id, string name)
            {
                Id = id;
                Name = name;
            }
        }

        /// <summary>
        /// All four fields are public and writable, so changing an entry changes it for every
        /// reader of ContactList.
        /// </summary>
        public class Contact
        {
            public string Id;
            public string Name;
            public string Email;
            public string Phone;

            public Contact(string id, string name, string email, string phone)
            {
                Id = id;
                Name = name;
                Email = email;
                Phone = phone;
            }
        }
    }
}
