/*
 * Declares the operations on the hierarchy of groups, sites and areas: creating, updating and
 * deleting areas, retrieving them singly, as lists or as a hierarchy, linking employee types and
 * revenue streams to an area, and reading revenue and configuration. A security user is supplied
 * through SetSecurityUser, apart from the lookup calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
	public interface IAreaManager
	{
		//------------ AreaManager -----------------
		bool IsReadSiteTargetEnabled { get; set; }

		RENDALOR.Configuration.IConfiguration RetrieveConfiguration(Guid groupId, string name);
		void SetSecurityUser(SecurityUser securityUser);
        System.Collections.Generic.IEnumerable<Guid> PopulateChildren(Guid siteId, System.Collections.Generic.IEnumerable<Guid> input);
		decimal RevenueForDay(Guid siteId, Guid areaId, DateTime date, bool isEstimated);
        /// <summary>
        /// These overloads look an area up by integer site and location numbers instead of the Guid
        /// ids the rest of the interface uses.
        /// </summary>
        Area Lookup(int siteId, int locationNumber);
		Area Lookup(int siteId);
		void SetRevenueSite(Guid siteId, Guid revenueSiteId);
		void SetRevenueLocation(Guid id, Guid revenueLocationId);
		bool HasCompletedRosterInSite(Guid siteId);
		bool HasEmployeeAreas(Guid areaId);
		bool HasCompletedRoster(Guid areaId);
		bool Exists( Guid siteId, String areaName );
		void AddAreaEmployeeType(Guid areaId, EmployeeType employeeType);
		void RemoveAreaEmployeeType(Guid areaId, EmployeeType employeeType);
		void RemoveAreaEmployeeType(Guid areaId);
        System.Collections.ObjectModel.Collection<Workforce.LorlaTor.Core.EmployeeType> RetrieveEmployeeTypes(Guid areaId);
		System.Collections.ObjectModel.Collection<Core.RevenueStream> RetrieveAreaRevenueStreams(Guid areaId);
		void AddAreaRevenueStream(Guid areaId, RevenueStream revenueStream);
		void RemoveAreaRevenueStream(Guid areaId, RevenueStream revenueStream);
		void RemoveAreaRevenueStream(Guid areaId);
		void Create( Area area );
		void CreateGroup( Area area );
		void Delete( Guid id );
		/// <summary>
		/// Delete identifies the area three ways: by Guid, by site and name, or by the Area object.
		/// </summary>
		void Delete( Guid siteId, string name );
		void Delete( Area area );
		Workforce.LorlaTor.Core.Area RetrieveSite(Guid id);
		System.Collections.ObjectModel.Collection<Core.Area> RetrieveHierachy(Guid groupId);
		Workforce.LorlaTor.Core.Area Retrieve(Guid id);
		Workforce.LorlaTor.Core.Area Retrieve(Guid siteId, String name);
        System.Collections.ObjectModel.Collection<Core.Area> RetrieveDepartments( Guid siteId );
        System.Collections.ObjectModel.Collection<Core.Area> RetrieveActiveAreaList(Guid siteId);
		/// <summary>
		/// The Predicate&lt;Area&gt; argument is the test that decides which of the site's areas
		/// come back.
		/// </summary>
		System.Collections.ObjectModel.Collection<Workforce.LorlaTor.Core.Area> RetrieveFilteredAreaList(Guid siteId, Predicate<Area> match);
		System.Collections.ObjectModel.Collection<Workforce.LorlaTor.Core.Area> RetrieveAreaList(Guid siteId);
        System.Collections.Generic.IEnumerable<Workforce.LorlaTor.Core.Area> RetrieveAreaListFromParent(Guid parentId);
		System.Collections.ObjectModel.Collection<Workforce.LorlaTor.Core.Area> RetrieveSiteList(Guid groupId);
		System.Collections.ObjectModel.Collection<Workforce.LorlaTor.Core.Area> RetrieveGroupList();
		/// <summary>
		/// Update takes the target id separately from the Area argument.
		/// </summary>
		void Update( Guid id, Area area );

		int RetrieveSiteCount(Guid groupId);
        System.Collections.ObjectModel.Collection<Core.Area> RetrieveEmployeeAreas(Guid employeeId, Guid groupId);
    }
}
