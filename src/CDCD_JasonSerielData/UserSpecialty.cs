namespace CDCD_JasonSerielData
{
    public class UserSpecialty
    {
        public string specialtyCode { get; set; }
        public string specialtyName { get; set; }
    }
}
