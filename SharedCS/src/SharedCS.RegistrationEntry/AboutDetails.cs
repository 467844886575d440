namespace SharedCS.RegistrationEntry
{
    /// <summary>
    /// None: nothing stored; Invalid: a key the licence library refuses; Expired: a valid key past its
    /// date (still IsRegistered, with IsExpired). Registration gives no TRIAL_EXPIRED: there is no trial.
    /// </summary>
    public enum RegStatus { None, ReadError, Registered, Expired, TRIAL_EXPIRED, Invalid }

    /// <summary>
    /// The registration state that the About box and the licence checks read.
    /// </summary>
    public class AboutDetails
    {
        public RegStatus RegistrationStatus { get; set; }
        public bool IsRegistered { get; set; }
        public bool IsExpired { get; set; }
        public string Name { get; set; }
        public string ExpiryDate { get; set; }
    }
}
