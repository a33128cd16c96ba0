using System.Collections.Generic;

namespace CDCD_JasonSerielData
{
    public class UserInfo
    {
        public string userId { get; set; }
        public string userLoginName { get; set; }
        public string userName { get; set; }
        public string userLoginPassword { get; set; }
        public List<UserSpecialty> userSpecialtyList { get; set; }
    }
}
