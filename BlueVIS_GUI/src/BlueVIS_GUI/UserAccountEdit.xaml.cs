/*
 * Edits an existing user or creates a new one. Given a User, it fills the text boxes; given null,
 * it leaves them empty. Either way it builds one role checkbox per role known to ControllerMain.
 * Saving validates the whole form, copies the fields into the existing or a new User, and passes a
 * new password through Utilities.EncryptPassword. It then hands the user and the checked role IDs
 * to ControllerMain.SaveUser and fires the callback. Cancel only fires the callback.
 */
using BlueVIS_Middleware;
using static BlueVIS_Middleware.Rights;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media;

namespace BlueVIS_GUI
{
    public partial class UserAccountEdit : UserControl
    {
        /// <summary>
        /// callCallBack prefers _callbackWithParam, so this plain callback runs only when no
        /// parameterised one was given.
        /// </summary>
        readonly Action _callback;
        readonly Action<object> _callbackWithParam;
        readonly object _param;
        /// <summary>
        /// These flags say whether each address or contact box must be non-empty. All start false,
        /// so a box is rejected when empty only if its entry has been set to true.
        /// </summary>
        readonly Dictionary<string, bool> requiredField = new Dictionary<string, bool>();
        /// <summary>
        /// These brushes are applied to each role checkbox built in CreateRolesChecker.
        /// </summary>
        readonly Brush borderBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FFACAAB3");
        readonly Brush fontBrush = (SolidColorBrush)new BrushConverter().ConvertFrom("#FF6F6F6E");

        /// <summary>
        /// These hold copies of the form values, taken in ButtonSave_Click only after validation
        /// passes.
        /// </summary>
        private string _userPassword = "";
        private string _userName = "";
        private string _userFirstName = "";
        private string _userLastName = "";
        private string _street = "";
        private string _streetNumber = "";
        private string _plz = "";
        private string _city = "";
        private string _phone = "";
        private string _mobile = "";
        private string _email = "";
        private bool _active = true;

        /// <summary>
        /// Null means a new account is being created; on save it is replaced by the newly
        /// constructed User.
        /// </summary>
        User _user;
        /// <summary>
        /// Maps each role ID to its checkbox, so the checked states can be read back as IDs on
        /// save.
        /// </summary>
        Dictionary<int, CheckBox> checkboxesRoles;

        public UserAccountEdit(User user, Action callback, Action<object> callbackWithParam = null, object param = null)
        {
            _user = user;
            _callback = callback;
            _callbackWithParam = callbackWithParam;
            _param = param;

            // This must run before FillFields and CreateRolesChecker, because both use the
            // controls named in the XAML.
            InitializeComponent();

            CreateRequiredFieldList();

            if (_user != null)
            {
                FillFields();
            }

            CreateRolesChecker();

        }

        /// <summary>
        /// The keys must match the lookups in ButtonSave_Click, and Dictionary.Add throws on a
        /// duplicate, so this runs only once, from the constructor.
        /// </summary>
        private void CreateRequiredFieldList ()
        {
            requiredField.Add("Firstname", false);
            requiredField.Add("Lastname", false);
            requiredField.Add("Street", false);
            requiredField.Add("StreetNR", false);
            requiredField.Add("PLZ", false);
            requiredField.Add("City", false);
            requiredField.Add("Phone", false);
            requiredField.Add("Mobile", false);
            requiredField.Add("EMail", false);
        }

        private void FillFields()
        {
            // The label shows, for example, "admin (ID: 3)".
            UserNameLabel.Content = _user.UserName + " (ID: " + _user.UserID.ToString() + ")";
            checkBoxActive.IsChecked = _user.IsActive;

            boxUserName.Text = _user.UserName;
            boxFirstname.Text = _user.FirstName;
            boxLastName.Text = _user.LastName;
            boxStreet.Text = _user.Street;
            boxNumber.Text = _user.Housenumber;
            boxPLZ.Text = _user.PLZ;
            boxCity.Text = _user.City;
            boxPhone.Text = _user.Phone;
            boxMobile.Text = _user.Mobile;
            boxMail.Text = _user.Email;

        }

        /// <summary>
        /// Each role's ID keys a string array whose first element becomes the checkbox label. For a
        /// new user the list of assigned roles stays empty, so every box starts unchecked.
        /// </summary>
        private void CreateRolesChecker ()
        {
            checkboxesRoles = new Dictionary<int, CheckBox>();
            Dictionary<int, string[]> roles = ControllerMain.GetInstance().GetAllRoles();

            List<int> inRoles = new List<int>();

            if ( _user != null)
            {
                inRoles = ControllerMain.GetInstance().UserRoles(_user.UserID);
            }

            foreach( int id in roles.Keys)
            {
                CheckBox temp = new CheckBox()
                {
                    IsChecked = inRoles.Contains(id),
                    Content = roles[id][0],
                    BorderBrush = borderBrush,
                    Foreground = fontBrush,
                };
                checkboxesRoles.Add(id, temp);
                stackPanelRoles.Children.Add(temp);

                // If the logged-in user lacks RightsRolesConfiguration, the box is disabled. It
                // then keeps its loaded state, and that state is saved back unchanged.
                if (!ControllerMain.GetInstance().UserHasRight(ListOfRights.RightsRolesConfiguration))
                {
                    temp.IsEnabled = false;
                }

            }
        }

        private void ButtonCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            callCallBack();
        }

        private void ButtonSave_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Every check runs before deciding, so the error message lists all problems at once,
            // not just the first.
            bool okay = true;
            bool changePW = false;
            List<string> text = new List<string>();

            if (boxUserName.Text.Length < 1)
            {
                okay = false;
                text.Add("- Username required");
            }
            // A new user must set a password. For an existing user, leaving both boxes empty keeps
            // the current password.
            if ((_user == null) && (passwordBox1.Password.Length == 0) && (passwordBox2.Password.Length == 0))
            {
                okay = false;
                text.Add("- Password needs to be set");
            }
            // Any text in either box must match the other, e.g. "abc" and "" gives "Passwords are
            // not equal".
            if ( (passwordBox1.Password.Length != 0) || (passwordBox2.Password.Length != 0))
            {
                if(passwordBox1.Password != passwordBox2.Password)
                {
                    okay = false;
                    text.Add("- Passwords are not equal");
                }
            }
            // A change is flagged only when at least one box is non-empty and both match, e.g.
            // "abc" and "abc".
            if ((passwordBox1.Password.Length != 0) || (passwordBox2.Password.Length != 0))
            {
                if (passwordBox1.Password == passwordBox2.Password)
                {
                    changePW = true;
                }
            }
            if (requiredField.ContainsKey("Firstname") && requiredField["Firstname"] && boxFirstname.Text.Length < 1)
            {
                okay = false;
                text.Add("- Firstname required");
            }
            if (requiredField.ContainsKey("Lastname") && requiredField["Lastname"] && boxLastName.Text.Length < 1)
            {
                okay = false;
                text.Add("- Lastname required");
            }
            if (requiredField.ContainsKey("Street") && requiredField["Street"] && boxStreet.Text.Length < 1)
            {
                okay = false;
                text.Add("- Street required");
            }
            if (requiredField.ContainsKey("StreetNR") && requiredField["StreetNR"] &&  boxNumber.Text.Length < 1)
            {
                okay = false;
                text.Add("- Housenumber required");
            }
            if (requiredField.ContainsKey("PLZ") && requiredField["PLZ"] && boxPLZ.Text.Length < 1)
            {
                okay = false;
                text.Add("- Postcode required");
            }
            if (requiredField.ContainsKey("City") && requiredField["City"] && boxCity.Text.Length < 1)
            {
                okay = false;
                text.Add("- City required");
            }
            if (requiredField.ContainsKey("Phone") && requiredField["Phone"] && boxPhone.Text.Length < 1)
            {
                okay = false;
                text.Add("- Phone required");
            }
            if (requiredField.ContainsKey("Mobile") && requiredField["Mobile"] && boxMobile.Text.Length < 1)
            {
                okay = false;
                text.Add("- Mobile required");
            }
            if (requiredField.ContainsKey("EMail") && requiredField["EMail"] && boxMail.Text.Length < 1)
            {
                okay = false;
                text.Add("- E-Mail required");
            }

            if (okay)
            {
                _userName = boxUserName.Text;
                _userPassword = passwordBox1.Password;
                _userFirstName = boxFirstname.Text;
                _userLastName = boxLastName.Text;
                _street = boxStreet.Text;
                _streetNumber = boxNumber.Text;
                _plz = boxPLZ.Text;
                _city = boxCity.Text;
                _phone = boxPhone.Text;
                _mobile = boxMobile.Text;
                _email = boxMail.Text;
                _active = checkBoxActive.IsChecked.Value;

                if (_user == null)
                {
                    // A new user always gets a password here, because the earlier checks ensure it
                    // is non-empty and matching.
                    _user = new User(_userName, Utilities.EncryptPassword(_userPassword), _userFirstName, _userLastName, _street, _streetNumber, _plz, _city, _phone, _mobile, _email, _active);
                }
                else
                {
                    _user.UserName = _userName;
                    // The stored password is replaced only when a matching new one was entered;
                    // otherwise the old value stays.
                    if (changePW)
                    {
                        _user.Password = Utilities.EncryptPassword(_userPassword);
                    }
                    _user.FirstName = _userFirstName;
                    _user.LastName = _userLastName;
                    _user.Street = _street;
                    _user.Housenumber = _streetNumber;
                    _user.PLZ = _plz;
                    _user.City = _city;
                    _user.Phone = _phone;
                    _user.Mobile = _mobile;
                    _user.Email = _email;
                    _user.IsActive = _active;

                }

                // This collects every checked role ID, including those from disabled boxes, so
                // SaveUser receives the complete role set.
                List<int> hasRole = new List<int>();

                foreach (int role in checkboxesRoles.Keys)
                {
                    if (checkboxesRoles[role].IsChecked.Value)
                    {
                        hasRole.Add(role);
                    }
                }

                ControllerMain.GetInstance().SaveUser(_user, hasRole);
                callCallBack();
            }
            else
            {
                // Each message line ends with "\n ", giving one problem per line under the
                // heading.
                string errorMessage = "Some requirements are missing: \n ";
                
                foreach( string s in text)
                {
                    errorMessage += s + "\n ";
                }

                MessageBox errorBox = new MessageBox(errorMessage, "Error");
                errorBox.ShowDialog();

            }
        }

        /// <summary>
        /// If both callbacks are null, nothing is invoked.
        /// </summary>
        private void callCallBack()
        {
            if (_callback != null && _callbackWithParam == null)
                _callback.Invoke();
            else if (_callbackWithParam != null)
                _callbackWithParam.Invoke(_param);
        }
    }
}
