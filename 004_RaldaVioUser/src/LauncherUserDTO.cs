/*
 * Holds a launcher user's first, last and nick names; the empty constructor leaves all three null,
 * and the other sets them in parameter order.
 */
using System;

namespace RaldaVio.User
{
    [Serializable]
    public class LauncherUserDTO
    {
        public LauncherUserDTO() { }
        public LauncherUserDTO(string firstName, string lastName, string nickName)
        {
            FirstName = firstName;
            LastName = lastName;
            NickName = nickName;
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string NickName { get; set; }
    }
}
