/*
 * Holds one person as the org chart shows and serializes them: all properties except IsCollapsed
 * are data members. The derived properties expose hash codes of lower-cased ids and escaped ids.
 * Equality and hashing both rely on IdHashCode, so two people with ids that differ only in case
 * are equal.
 */
using System;
using System.ServiceModel.Web;
using System.Runtime.Serialization;
using System.Web.Script.Serialization;
using Microsoft.Office.Server.UserProfiles;
using Microsoft.SharePoint;
using Jalvitor.OrgChart.Configuration;
using Jalvitor.OrgChart.Extensions;

namespace Jalvitor.OrgChart.Model
{
    [DataContract]
    public class PersonInfo
    {
        #region Properties

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string Department { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Manager { get; set; }
        [DataMember]
        public string ImageUrl { get; set; }
        [DataMember]
        public string ProfileUrl { get; set; }
        [DataMember]
        public string CellPhone { get; set; }
        [DataMember]
        public string WorkPhone { get; set; }
        [DataMember]
        public string WorkEmail { get; set; }
        [DataMember]
        public string Office { get; set; }
        [DataMember]
        public string FullName { get; set; }
        [DataMember]
        public string GroupID { get; set; }
        /// <summary>
        /// Not a data member, so it is not serialized. The constructor sets it to true.
        /// </summary>
        public bool IsCollapsed { get; set; }
        [DataMember]
        public string HierarchicalId { get; set; }

        #endregion
        #region Auto-generated

        public int IdHashCode
        {
            // Lower-casing before hashing makes "A\B" and "a\b" give the same code. Math.Abs keeps
            // the code non-negative.
            get { return Math.Abs(Id.ToLower().GetHashCode()); }
        }

        public int GroupHashCode
        {
            get { return Math.Abs(GroupID.ToLower().GetHashCode()); }
        }

        public int ManagerHashCode
        {
            // Returns 0 when there is no manager, so a person without a manager gets 0 instead of
            // the hash of an empty string.
            get { return (!string.IsNullOrEmpty(Manager)) ? Math.Abs(Manager.ToLower().GetHashCode()) : 0; }
        }

        public bool IsProfileUrlEmpty
        {
            get { return string.IsNullOrEmpty(ProfileUrl); }
        }

        /// <summary>
        /// Id with backslashes replaced by underscores, e.g. "dom\ann" gives "dom_ann".
        /// </summary>
        public string EscapedId
        {
            get { return Id.EscapeBackslashes(); }
        }

        public string EscapedManager
        {
            get { return Manager.EscapeBackslashes(); }
        }

        #endregion
        #region .Ctor

        public PersonInfo()
        {
            IsCollapsed = true;
        }

        #endregion
        #region Equals

        /// <summary>
        /// Compares only IdHashCode, which matches GetHashCode below, so PersonInfo works as a key
        /// in hash-based collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is PersonInfo)
                return ((PersonInfo)obj).IdHashCode.Equals(this.IdHashCode);

            return false;
        }

        public override int GetHashCode()
        {
            return IdHashCode;
        }

        #endregion
    }
}
