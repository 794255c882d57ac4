
/*
 * Holds a user's first and last name.
 */
namespace VelleLia.Common.Model
{
    public class User
    {
        #region Properties

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// The parts are joined with two spaces, and a null part reads as empty, so a LastName of
        /// "B" alone gives "  B".
        /// </summary>
        public string Name { get { return FirstName + "  " + LastName; } }
        #endregion
    }
}
