using System.Collections.Generic;
using System.Dynamic;

namespace BlueVIS_Middleware
{
    /// <summary>
    /// One right as a row of the rights grid: ID, Name and Description as plain properties, and one
    /// dynamic member per role name that says whether the role holds the right.
    /// </summary>
    public class BindableDynamicDictionary : DynamicObject
    {
        private readonly Dictionary<string, object> _roles = new Dictionary<string, object>();

        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public object this[string role]
        {
            get => _roles[role];
            set => _roles[role] = value;
        }

        /// <summary>The role names only.</summary>
        public override IEnumerable<string> GetDynamicMemberNames() => _roles.Keys;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            return _roles.TryGetValue(binder.Name, out result);
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            _roles[binder.Name] = value;
            return true;
        }
    }
}
