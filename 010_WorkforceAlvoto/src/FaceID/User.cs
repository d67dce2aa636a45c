/*
 * Holds one face terminal user's details: the linked AlvotoFaceIdEmployee, name, calendar id,
 * card text, authority, and the check-in and door-opening methods. The constructor runs Clear, so
 * every new instance starts from fixed defaults. ResponseParser.ParseEmployeeByIdResponse then
 * overwrites those defaults field by field as it finds them. IsValid checks only the employee id,
 * the name and the two methods; authority, card number and calendar id are never checked.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.Alvoto.FaceID
{
    /// <summary>
    /// Contains information about a user. This class is only applicable for the FaceID
    /// device.
    /// </summary>
    public class User
    {
        // The face ID employee object
        private AlvotoFaceIdEmployee faceIdEmployee;
        // The name of the employee.
        private string name;
        // The id of employee's calendar
        private int calId;
        // The employee's hexidecimal token
        private string cardNumber;
        // The authority level this employee has
        private Authority authority;
        // The employee's check method
        private CheckMethod checkMethod;
        // The employee's open door method
        private CheckMethod openDoorMethod;

        /// <summary>
        /// Instantiate a new user.
        /// </summary>
        public User()
        {
            // Running Clear here means FaceIdEmployee is never null on a new user, which the
            // parser relies on when it sets FaceIdEmployee.FaceId directly.
            Clear();
        }


        /// <summary>
        /// Gets or sets the face ID employee object.
        ///
        /// <para/> Note: this is only used for the FaceID devices.
        /// </summary>
        /// <value>The face ID employee.</value>
        public AlvotoFaceIdEmployee FaceIdEmployee
        {
            get { return faceIdEmployee; }
            set { faceIdEmployee = value; }
        }

        /// <summary>
        /// Gets or sets the Name of the employee.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets or sets employee's calendar id.
        /// </summary>
        /// <value>The calendar id.</value>
        public int CalId
        {
            get { return calId; }
            set { calId = value; }
        }

        /// <summary>
        /// Gets or sets employee's card number (hexidecimal token).
        /// </summary>
        /// <value>The card number.</value>
        public string CardNumber
        {
            get { return cardNumber; }
            set { cardNumber = value; }
        }

        /// <summary>
        /// Gets or sets the authority conferred to the employee.
        /// </summary>
        /// <value>The authority.</value>
        public Authority Authority
        {
            get { return authority; }
            set { authority = value; }
        }

        /// <summary>
        /// Gets or sets the employee's check type.
        /// </summary>
        /// <value>The type of the check.</value>
        public CheckMethod CheckType
        {
            get { return checkMethod; }
            set { checkMethod = value; }
        }

        /// <summary>
        /// Gets or sets the employee's open door type.
        /// </summary>
        /// <value>The type of the open door.</value>
        public CheckMethod OpenDoorType
        {
            get { return openDoorMethod; }
            set { openDoorMethod = value; }
        }

        /// <summary>
        /// Returns if the user is valid.
        /// </summary>
        public bool IsValid()
        {
            // The checks return false at the first one that fails; a user straight from Clear
            // always fails at least the name check, since Name is empty.
            if (FaceIdEmployee.Employee.Id == Guid.Empty)
                return false;

            if (string.IsNullOrEmpty(Name))
                return false;

            // CheckMethod.None is what Clear sets, so both methods must be assigned after
            // construction before the user can pass.
            if (CheckType == CheckMethod.None)
                return false;

            if (OpenDoorType == CheckMethod.None)
                return false;

            return true;
        }

        /// <summary>
        ///  Clears all data from this user.
        /// </summary>
        public void Clear()
        {
            // A fresh AlvotoFaceIdEmployee replaces the old one, so any code still holding the
            // previous object keeps that object's data.
            FaceIdEmployee = new AlvotoFaceIdEmployee();
            Name = string.Empty;
            CardNumber = string.Empty;
            // The default is the enum's zero value, and IsValid does not look at it.
            this.Authority = Authority.TimeAttendanceAndAccessControl;
            CheckType = CheckMethod.None;
            OpenDoorType = CheckMethod.None;
            // -1 stays in place when a reply has no non-empty calid value.
            CalId = -1;
        }
    }
}
