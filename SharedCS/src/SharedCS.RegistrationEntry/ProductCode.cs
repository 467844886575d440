namespace SharedCS.RegistrationEntry
{
    /// <summary>
    /// The editions a key can be for; the licence library gives 0 for a key of none.
    /// </summary>
    public enum ProductCode { VideoPro = 1, VideoFull = 2 }
}
