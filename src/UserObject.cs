/*
 * Holds a user's name, id and description. Name and id are fixed at construction, and Popis can be
 * changed later.
 */
namespace BaliciListy
{
    public class UserObject
    {
        public string UserName { get; private set; }
        public string Id { get; private set; }
        public string Popis { get; set; }

        public UserObject(string user, string id, string popis)
        {
            UserName = user;
            Id = id;
            Popis = popis;
        }
    }
}
