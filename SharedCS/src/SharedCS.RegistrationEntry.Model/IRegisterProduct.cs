namespace SharedCS.RegistrationEntry.Model
{
    public interface IRegisterProduct
    {
        /// <summary>
        /// Gives new details of the stored registration as the licence library judges it now.
        /// Without reread, the store read by an earlier call is judged again.
        /// </summary>
        void GetAboutDetails(ref AboutDetails aboutDetails, bool reread);
    }
}
