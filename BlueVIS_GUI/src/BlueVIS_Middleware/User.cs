/*
 * Carries one account's login name, password, personal and address data, contact numbers and
 * active flag as plain settable properties, without validation or behavior.
 */
namespace BlueVIS_Middleware
{
    /// <summary>An operator account, stored in EvteRex_User. Password holds the encrypted password.</summary>
    public class User
    {
        /// <summary>
        /// For an account that is not stored yet. It chains to the full constructor with UserID -1.
        /// </summary>
        public User(string userName, string password, string firstName, string lastName, string street, string housenumber, string plz, string city, string phone, string mobile, string email, bool isActive)
            : this(-1, userName, password, firstName, lastName, street, housenumber, plz, city, phone, mobile, email, isActive)
        {
        }

        /// <summary>
        /// Copies every argument unchanged and keeps null strings as null. Password is stored
        /// exactly as passed, so callers must hand over the already encrypted value.
        /// </summary>
        public User(int userID, string userName, string password, string firstName, string lastName, string street, string housenumber, string plz, string city, string phone, string mobile, string email, bool isActive)
        {
            UserID = userID;
            UserName = userName;
            Password = password;
            FirstName = firstName;
            LastName = lastName;
            Street = street;
            Housenumber = housenumber;
            PLZ = plz;
            City = city;
            Phone = phone;
            Mobile = mobile;
            Email = email;
            IsActive = isActive;
        }

        /// <summary>Row ID in EvteRex_User; -1 until the user is stored.</summary>
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Street { get; set; }
        public string Housenumber { get; set; }
        public string PLZ { get; set; }
        public string City { get; set; }
        public string Phone { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// The constructors give no default for this flag; both require it as an argument.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
