using Workforce.LorlaTor.Core;


namespace Workforce.LorlaTor.Services.Solvevio
{
    /// <summary>
    /// Simple class representing a location in the point of sale system
    /// </summary>
    public class SolvevioLocation
    {
        private int m_locationId;
        private int m_siteId;
        private string m_description; 
        /// <summary>
        /// Initialises a new instance of the <see cref="SolvevioLocation"/> class.
        /// </summary>
        public SolvevioLocation()
        {
            Description = string.Empty;
        }
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id
        {
            get { return m_locationId; }
            set { m_locationId = value; }
        }

       /// <summary>
        /// Gets or sets the id of the site this location belongs to
        /// </summary>
        /// <value>The site id.</value>
        public int SiteId
        {
            get { return m_siteId; }
            set { m_siteId = value; }
        }
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }
    }

}
