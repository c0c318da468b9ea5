/*
 * Login and password pair; the two-argument constructor sets them in that order, and the empty one
 * leaves both null.
 */
using System;

namespace RaldaVio.User.Authentication
{
    [Serializable]
    public class LoginModel
    {
        public string Login;
        public string Password;

        public LoginModel()
        {

        }
        public LoginModel(string l, string p)
        {
            Login = l;
            Password = p;
        }
    }
}
