/*
 * Presenter that runs a revenue stream editor view. It loads the sites of the configured group and
 * the stream tree for one site: a root stream whose children are revenue groups, each with child
 * revenue sources. It also loads the locations and groups that can be assigned, and writes each
 * edit straight back through the revenue stream manager. Display is the entry point: it attaches
 * this presenter, sets the permission flags, fills the lists and shows the view. The selections in
 * m_revenueStream and m_revenueStreamChild are the targets of later set, save and add calls, so
 * the view must report selections before making those calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Transactions;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
	public class RevenueStreamEditPresenter : IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(RevenueStreamEditPresenter));

		/// <summary>
		/// Empty sentinel entries shown as the "none" choice at the top of the location and group
		/// lists; being static, they are shared by every presenter instance.
		/// </summary>
		static readonly RevenueLocation NullRevenueLocation = new RevenueLocation();
		static readonly RevenueGroup NullRevenueGroup = new RevenueGroup();

		/// <summary>
		/// Length limit passed to StringUtilities.Left when AddChild builds default descriptions.
		/// </summary>
		static readonly int MaxDescriptionLength = 50;

		#region Member variables
		private IRevenueStreamEditorView m_view;
		private IRevenueStreamManager m_revStreamManager;
		private IAreaManager m_areaManager;
		/// <summary>
		/// Selected top-level stream (revenue group level); set by ChangeSite, SelectRevenueStream
		/// and AddChild, and used by Save, SetRevenueLocation and PopulateRevenueGroup.
		/// </summary>
		private RevenueStream m_revenueStream;
		/// <summary>
		/// Selected child stream (revenue source level); target of SetRevenueGroup and SaveChild.
		/// </summary>
		private RevenueStream m_revenueStreamChild;
		private IConfiguration m_configuration;
		private IRevenueGroupManager m_revenueGroupManager;
		private IRevenueLocationManager m_revenueLocationManager;
		private RENDALOR.Security.SecurityManager m_securityManager;

		/// <summary>
		/// Id and description of the site's root stream from the last ChangeSite; AddChild uses
		/// them as parent and name stem for new top-level groups.
		/// </summary>
		private Guid siteRevenueStreamId = Guid.Empty;
		private string siteRevenueStreamDescription = string.Empty;
		/// <summary>
		/// Starts with Id Guid.Empty, which PopulateSiteFilter reads as "no site chosen yet".
		/// </summary>
		private Area m_currentSite = new Area();
		private bool m_solvevioIntegrated;
		#endregion Member variables

		#region Constructor
		/// <summary>
		/// Checks the dependencies in order and throws ArgumentNullException naming the first one
		/// that is null.
		/// </summary>
		public RevenueStreamEditPresenter(IRevenueStreamEditorView view
			, IConfiguration configuration
			, IRevenueStreamManager revenueStreamManager
			, IAreaManager areaManager
			, IRevenueLocationManager revenueLocationManager
			, IRevenueGroupManager revenueGroupManager
			, RENDALOR.Security.SecurityManager securityManager)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			m_view = view;

			if (securityManager == null)
				throw new ArgumentNullException("securityManager");
			m_securityManager = securityManager;

			if (revenueStreamManager == null)
				throw new ArgumentNullException("revenueStreamManager");
			m_revStreamManager = revenueStreamManager;

			if (areaManager == null)
				throw new ArgumentNullException("areaManager");
			m_areaManager = areaManager;

			if (configuration == null)
				throw new ArgumentNullException("configuration");
			m_configuration = configuration;

			if (revenueGroupManager == null)
				throw new ArgumentNullException("revenueGroupManager");
			m_revenueGroupManager = revenueGroupManager;

			if (revenueLocationManager == null)
				throw new ArgumentNullException("revenueLocationManager");
			m_revenueLocationManager = revenueLocationManager;
		}
		#endregion Constructor

		#region Private functions
		private void PopulateSiteFilter()
		{
			m_view.ClearSites();

			Collection<Area> sites = m_areaManager.RetrieveSiteList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
			foreach (Area site in sites)
			{
				// With no current site, the first listed site is cloned and becomes current, so
				// exactly that site is marked selected. Display sets the Id beforehand, so this
				// runs only when the site it was given has an empty Id.
				if (m_currentSite.Id == Guid.Empty)
					m_currentSite = (Area)site.Clone();

				m_view.AddSite(site, site.Id == m_currentSite.Id);
			}
		}

		private void PopulateRevenueLocation(Guid revenueSiteId)
		{
			m_view.ClearRevenueLocation();

			IEnumerable<RevenueLocation> revenueLocations = m_revenueLocationManager.RetrieveAvailableForRevenueStream(revenueSiteId);
			// The null entry is added first and selected, so the list defaults to no location; the
			// real locations follow unselected.
			m_view.AddRevenueLocation(NullRevenueLocation, true);
			foreach (RevenueLocation loc in revenueLocations)
			{
				m_view.AddRevenueLocation(loc, false);
			}

		}

		/// <summary>
		/// Loads locations for the revenue site linked to the current site.
		/// </summary>
		public void PopulateRevenueLocation()
		{
			PopulateRevenueLocation(m_currentSite.RevenueSite.Id);
		}
		
		public void PopulateRevenueGroup(RevenueStream selectedStream)
		{
			// Does nothing unless a stream is selected and one is passed in. The available groups
			// are fetched for m_revenueStream and sorted by RevenueGroupId.
			if (m_revenueStream != null && selectedStream != null)
			{
				m_view.ClearRevenueGroup();

				List<RevenueGroup> revenueGroups = m_revenueGroupManager.RetrieveAvailablForRevenueStream(m_revenueStream.Id)
					.OrderBy(o => o.RevenueGroupId).ToList();

				// The null entry is selected only when selectedStream has no group.
				m_view.AddRevenueGroup(NullRevenueGroup, selectedStream.RevenueGroup.Id == Guid.Empty);
				if (selectedStream.RevenueGroup.Id != Guid.Empty)
				{
					// The stream's current group is put at the front of the real groups, after the
					// null entry, so it appears in the list and can be shown as selected.
					revenueGroups.Insert(0, (RevenueGroup)selectedStream.RevenueGroup.Clone());
				}

				foreach (RevenueGroup group in revenueGroups)
				{
					m_view.AddRevenueGroup(group, group.Id == selectedStream.RevenueGroup.Id);
				}
			}
		}
		#endregion Private functions

		#region Interface functions
		public void ChangeSite(Guid siteId)
		{
			// When the site is not found, the view is left unchanged.
			m_currentSite = m_areaManager.Retrieve(siteId);
			if (m_currentSite != null)
			{
				m_view.SelectSite(siteId);
				m_view.ClearRevenueStream();

				// The returned stream is the site root. Its Children are the top-level groups, and
				// only the first group's children are loaded into the child list here.
				RevenueStream revenueStreams = m_revStreamManager.RetrieveRevenueStreamList(siteId);
				siteRevenueStreamId = revenueStreams.Id;
				siteRevenueStreamDescription = revenueStreams.Description;

				foreach (RevenueStream revenueStream in revenueStreams.Children)
				{
					// Takes the first group only when nothing is selected yet.
					if (m_revenueStream == null)
						m_revenueStream = revenueStream;

					m_view.AddRevenueStream(revenueStream);
				}

				// Guard against indexing an empty child list.
				if (revenueStreams.Children.Count > 0)
					foreach (RevenueStream revenueStream in revenueStreams.Children[0].Children)
					{
						if (m_revenueStreamChild == null)
							m_revenueStreamChild = revenueStream;

						m_view.AddChildren(revenueStream);
					}

				PopulateRevenueLocation(m_currentSite.RevenueSite.Id);
			}
		}

		public void SetRevenueGroup(RevenueGroup revenueGroup)
		{
			m_view.BeginUpdate();
			try
			{
				// No-op when no child is selected. The group is cloned onto the child and saved by
				// child id, site id and group id, and then the view row is refreshed.
				if (m_revenueStreamChild != null)
				{
					m_revenueStreamChild.RevenueGroup = (RevenueGroup)revenueGroup.Clone();
                    log.DebugFormat("Setting RevenueGroup for RevenueStream={0}, Site={1}, RevenueGroup={2}", m_revenueStreamChild.Description, m_revenueStreamChild.Site.Id, m_revenueStreamChild.RevenueGroup.Description); 
                    m_revStreamManager.SetRevenueGroup(m_revenueStreamChild.Id, m_revenueStreamChild.Site.Id, m_revenueStreamChild.RevenueGroup.Id);
					m_view.UpdateRevenueGroup(m_revenueStreamChild);
				}
			}
			finally
			{
				m_view.EndUpdate();
			}
		}

		public void SetRevenueLocation(RevenueLocation revenueLocation)
		{
			m_view.BeginUpdate();
			try
			{
				// Applies only to a selected stream of type RevenueGroup.
				if (m_revenueStream != null && m_revenueStream.AreaType == AreaType.RevenueGroup)
				{
                    log.DebugFormat("Setting RevenueLocation RevenueStream={0}, Site={1} too RevenueLocation={2}", m_revenueStream.Description, m_revenueStream.Site.Id, revenueLocation.Description); 

					m_revenueStream.RevenueLocation = (RevenueLocation)revenueLocation.Clone();
					m_revStreamManager.SetRevenueLocation(m_revenueStream.Id, m_revenueStream.Site.Id, m_revenueStream.RevenueLocation.Id);
					m_view.UpdateRevenueStream(m_revenueStream);
					m_view.ClearChildren();

					// After the location changes, every child's group is reset to an empty group
					// in memory and the children are re-added, so they show with no group. No
					// manager call is made for them here.
					foreach (RevenueStream revenueStream in m_revenueStream.Children)
					{
						revenueStream.RevenueGroup = new RevenueGroup();
						m_view.AddChildren(revenueStream);
					}
				}

			}
			finally
			{
				m_view.EndUpdate();
			}
		}

		/// <summary>
		/// Only records the selection; nothing in the view changes.
		/// </summary>
		public void SelectRevenueStreamChild(RevenueStream child)
		{
			m_revenueStreamChild = child;
		}

		public void SelectRevenueStream(RevenueStream revenueStream)
		{
			// Null is ignored. Otherwise the child list is replaced with the new stream's
			// children.
			if (revenueStream != null)
			{
				m_view.BeginUpdate();
				try
				{
					m_revenueStream = revenueStream;
					m_view.SelectRevenueStream(revenueStream);
					m_view.ClearChildren();
					foreach (RevenueStream child in revenueStream.Children)
					{
						m_view.AddChildren(child);
					}
				}
				finally
				{
					m_view.EndUpdate();
				}
			}
		}

		public void DeleteRevenueStream(RevenueStream revenueStream)
		{
            if (revenueStream != null)
            {
                // Team streams are ignored without a message, and sundry streams are refused with
                // a notice. Other streams need a Yes/No confirmation whose text depends on whether
                // a group or a source is being deleted.
                if (revenueStream.AreaType == AreaType.Team)
                    return;

                if (revenueStream.IsSundryStream)
                {
                    System.Windows.Forms.MessageBox.Show("System Revenue Streams cannot be deleted", "Cannot Delete", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
                else
                {
                    bool doDelete = false;

                    if (revenueStream.AreaType == AreaType.RevenueGroup)
                    {
                        doDelete = System.Windows.Forms.MessageBox.Show("Deleting a revenue group will remove 1. all of its related Revenue Sources and 2. all allocation of this Revenue Group (and related Revenue Sources) to Rostered Areas\n\nAre you sure you want to delete this record?",
                            "Please Choose", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes;
                    }
                    else
                    {
                        doDelete = System.Windows.Forms.MessageBox.Show("Deleting a Revenue Source will remove all allocation of this Revenue Source to Rostered Area\n\nAre you sure you want to delete this record?", 
                            "Please Choose", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes;
                    }
                    if (doDelete)
                    {
                        m_revStreamManager.Delete(revenueStream.Id);
                        m_view.Remove(revenueStream);

                        // A deleted group's children were the ones shown in the child list, so the
                        // list is cleared.
                        if (revenueStream.AreaType == AreaType.RevenueGroup)
                            m_view.ClearChildren();
                    }
                }
            }
		}

		/// <summary>
		/// An Id of Guid.Empty means the stream has not been stored yet, so it is created;
		/// otherwise it is updated. This needs m_revenueStream to be set.
		/// </summary>
		public void Save()
		{
			if (m_revenueStream.Id == Guid.Empty)
			{
				m_revStreamManager.Create(m_revenueStream);
			}
			else
			{
				m_revStreamManager.Update(m_revenueStream.Id, m_revenueStream);
			}
		}

		/// <summary>
		/// Same create-or-update rule as Save, applied to the selected child.
		/// </summary>
		private void SaveChild()
		{
			if (m_revenueStreamChild.Id == Guid.Empty)
			{
				m_revStreamManager.Create(m_revenueStreamChild);
			}
			else
			{
				m_revStreamManager.Update(m_revenueStreamChild.Id, m_revenueStreamChild);
			}
		}

		/// <summary>
		/// With a parent, this builds a revenue source that inherits a clone of the parent's
		/// location, adds it to parent.Children, selects it as the child and saves it. Without a
		/// parent, it builds a revenue group under the site root and saves it as the selected
		/// stream. For example, parent "Bar" gives "New Bar Rev Source".
		/// </summary>
		public RevenueStream AddChild(RevenueStream parent)
		{
			RevenueStream revStream = new RevenueStream();
			revStream.Site.Id = m_currentSite.Id;

			if (parent != null)
			{
				revStream.AreaType = AreaType.RevenueSource;
				revStream.ParentId = parent.Id;
				revStream.RevenueLocation = (RevenueLocation)parent.RevenueLocation.Clone();
				revStream.Description = StringUtilities.Left("New " + parent.Description + " Rev Source", MaxDescriptionLength);
				parent.Children.Add(revStream);

				SelectRevenueStreamChild(revStream);
				SaveChild();
			}
			else
			{
				revStream.AreaType = AreaType.RevenueGroup;
				revStream.ParentId = siteRevenueStreamId;
				revStream.Description = StringUtilities.Left("New " + siteRevenueStreamDescription + " Rev Group", MaxDescriptionLength);

				SelectRevenueStream(revStream);
				Save();
			}

			// The view is told about the new stream with its parent, which is null for a new
			// group.
			m_view.AttachRevenueStream(parent, revStream);

			return revStream;
		}

		/// <summary>
		/// Needs the current area to have a revenue site. For each of that revenue site's
		/// locations, it reuses the root child with that location or creates one. It then creates
		/// one stream under that child for each group available for it.
		/// </summary>
		public void AutoGenerate()
		{
			log.InfoFormat("Auto generating for site {0}", m_currentSite.Id);

			Area currentArea = m_areaManager.Retrieve(m_currentSite.Id);
			if (currentArea != null)
			{
				if (currentArea.RevenueSite.Id == Guid.Empty)
				{
					System.Windows.Forms.MessageBox.Show(string.Format("Please configure the current site {0} with a revenue site from the area/department setup screen", currentArea.Description), "Setup RevenueSite"
						, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
					return;
				}

				RevenueStream solvevioRevenueGroup = m_revStreamManager.RetrieveRevenueStreamList(m_currentSite.Id);
				IEnumerable<RevenueLocation> locations = m_revenueLocationManager.RetrieveList(currentArea.RevenueSite.Id, false);

				// Complete is reached only after every Create succeeds. If any call throws, the
				// scope is disposed uncompleted and the whole batch rolls back.
				using (TransactionScope transaction = TransactionScopeBuilder.CreateDefault())
				{
					foreach (RevenueLocation location in locations)
					{
						RevenueStream revStreamLocation = solvevioRevenueGroup.Children.FirstOrDefault(o => o.RevenueLocation.Id == location.Id);
						if (revStreamLocation == null)
						{
							log.DebugFormat("Creating new revenue location {0}", location.Description);

							revStreamLocation = new RevenueStream();
							revStreamLocation.Site.Id = currentArea.Id;
							revStreamLocation.ParentId = solvevioRevenueGroup.Id;
							revStreamLocation.Description = location.Description;
							revStreamLocation.RevenueLocation = (RevenueLocation)location.Clone();

							m_revStreamManager.Create(revStreamLocation);
						}

						IEnumerable<RevenueGroup> revenueGroups = m_revenueGroupManager.RetrieveAvailablForRevenueStream(revStreamLocation.Id);
						foreach (RevenueGroup group in revenueGroups)
						{
							log.DebugFormat("Creating new revenue group {0}", group.Description);

							RevenueStream revStreamGroup = new RevenueStream();
							revStreamGroup.Site.Id = currentArea.Id;
							revStreamGroup.ParentId = revStreamLocation.Id;
							revStreamGroup.Description = group.Description;
							revStreamGroup.RevenueGroup = (RevenueGroup)group.Clone();
							revStreamGroup.RevenueLocation = (RevenueLocation)location.Clone();

							m_revStreamManager.Create(revStreamGroup);
						}
					}

					transaction.Complete();
				}
			}
			// Reloads the view from storage; this also runs when the area was not found.
			ChangeSite(m_currentSite.Id);
		}

		/// <summary>
		/// Persists with the same create-or-update rule as Save; the view is not refreshed here.
		/// </summary>
		public void SetDescription(RevenueStream revenueStream, string newDescription)
		{
			if (revenueStream != null)
			{
				revenueStream.Description = newDescription;
				if (revenueStream.Id == Guid.Empty)
				{
					m_revStreamManager.Create(revenueStream);
				}
				else
				{
					m_revStreamManager.Update(revenueStream.Id, revenueStream);
				}
			}
		}

		/// <summary>
		/// Persists the sundry flag by stream and site, then refreshes the stream row.
		/// SetIsGroupSundryStream differs only in refreshing the group row.
		/// </summary>
		public void SetIsSiteSundryStream(RevenueStream revenueStream, bool isSundry)
		{
			if (revenueStream != null)
			{
				revenueStream.IsSundryStream = isSundry;
				m_revStreamManager.SetIsSundryStream(revenueStream.Id, revenueStream.Site.Id, isSundry);
				m_view.UpdateRevenueStream(revenueStream);
			}
		}

		public void SetIsGroupSundryStream(RevenueStream revenueStream, bool isSundry)
		{
			if (revenueStream != null)
			{
				revenueStream.IsSundryStream = isSundry;
				m_revStreamManager.SetIsSundryStream(revenueStream.Id, revenueStream.Site.Id, isSundry);
				m_view.UpdateRevenueGroup(revenueStream);
			}
		}

		public void Display(Area site)
		{
			m_view.AttachPresenter(this);
			try
			{
				m_view.BeginUpdate();
				try
				{
					// The Id is set before PopulateSiteFilter so that this site is the one marked
					// selected.
					m_currentSite.Id = site.Id;

					m_view.IsRemoveEnabled = true;
					m_solvevioIntegrated = m_configuration.GetBoolean(SiteSettingConfigSwitches.GarlaZaIntegration, false);
					m_view.IsIntegratedToSolvevio = m_solvevioIntegrated;
					// Auto-generate is shown only when the integration switch is on (default
					// false) and the current user is the support user.
					m_view.IsAutoGenerateVisible = m_solvevioIntegrated && m_securityManager.UserToken.Id == SecurityUser.SupportUser.Id;
                    m_view.IsAddEnabled = m_securityManager.HasAccessTo(SecurityFlag.RevenueStreamsAdd);
                    // Editing is allowed with either the edit right or the add right.
                    m_view.IsEditEnabled = m_securityManager.HasAccessToAny(new int[] { SecurityFlag.RevenueStreamsEdit, SecurityFlag.RevenueStreamsAdd });
                    m_view.IsDeleteEnabled = m_securityManager.HasAccessTo(SecurityFlag.RevenueStreamsDelete);

					PopulateSiteFilter();
					ChangeSite(m_currentSite.Id);
				}
				finally
				{
					m_view.EndUpdate();
				}

				// The view is shown only after EndUpdate, so it opens fully populated. The outer
				// finally detaches the presenter even if loading throws.
				m_view.Display();
			}
			finally
			{
				m_view.RemovePresenter();
			}
		}

		/// <summary>
		/// The presenter owns the view and disposes it with itself.
		/// </summary>
		public void Dispose()
		{
			m_view.Dispose();
		}
		#endregion Interface functions
	}
}
