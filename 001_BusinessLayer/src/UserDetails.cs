/*
 * Holds a user name and password; the constructor arguments are not stored.
 */
namespace BusinessLayer
{
    class UserDetails
    {
        public UserDetails(string sUserEmail,string sPassword)
        {

        }

        public string UserName { get; set; }
        public string Password { get; set; }
      

    }
}
