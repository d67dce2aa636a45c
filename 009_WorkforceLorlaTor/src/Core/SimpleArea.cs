/*
 * An area reduced to its ids, description and abbreviation; Area has a constructor that builds
 * an Area back from one.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class SimpleArea
    {
        public SimpleArea()
        {
            Description = string.Empty;
            Abbreviation = string.Empty;
        }

        public SimpleArea(Area area)
        {
            if (area == null) throw new ArgumentNullException("area");

            Id = area.Id;
            Description = area.Description;
            Abbreviation = area.Abbreviation;
            SiteId = area.SiteId;
            GroupId = area.GroupId;
        }

        public Guid Id { get; set; }
        public Guid SiteId { get; set; }
        public Guid GroupId { get; set; }
        public string Description { get; set; }
        public string Abbreviation { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }
}
