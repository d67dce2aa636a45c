using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Workforce.Views.RevenueEntryEditor;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The revenue screens: a site's revenue groups and sources, its weekly revenue, and the
    /// forecast template each site uses, each through its presenter as the forms drive it.
    /// </summary>
    [Collection("Program")]
    public class RevenueScreensTests
    {
        private static readonly DateTime Weekending = new DateTime(2024, 6, 9);
        private readonly ProgramFixture m_program;

        public RevenueScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        /// <summary>
        /// A new site (open Monday to Friday) with one revenue group and one source in it, made on
        /// the revenue streams screen.
        /// </summary>
        private Area SiteWithASource(out RevenueStream source)
        {
            Area site = SiteScreensTests.NewSite(m_program.Container, SiteScreensTests.NewName("Harbour"));
            RevenueStreamEditPresenter presenter = null;
            RevenueStream added = null;
            m_program.Container.RegisterInstance<IRevenueStreamEditorView>(SiteScreensTests.View<IRevenueStreamEditorView>()
                .On("Display", a =>
                {
                    RevenueStream group = presenter.AddChild(null);
                    presenter.SetDescription(group, "Food");
                    added = presenter.AddChild(group);
                    presenter.SetDescription(added, "Restaurant");
                    presenter.SetIsGroupSundryStream(added, true);
                    return null;
                }).Object);
            using (presenter = m_program.Container.Resolve<RevenueStreamEditPresenter>())
            {
                presenter.Display(site);
            }

            source = added;
            return site;
        }

        [Fact]
        public void RevenueGroupAndSourceAreAddedToASite()
        {
            RevenueStream source;
            Area site = SiteWithASource(out source);

            RevenueStream root = m_program.Container.Resolve<IRevenueStreamManager>().RetrieveRevenueStreamList(site.Id);
            RevenueStream group = root.Children.Single();
            Assert.Equal("Food", group.Description);
            RevenueStream read = group.Children.Single();
            Assert.Equal(source.Id, read.Id);
            Assert.Equal("Restaurant", read.Description);
            Assert.True(read.IsSundryStream);
        }

        /// <summary>
        /// Opens the week's revenue of the site, does what the form does inside the dialog, and gives
        /// the rows shown.
        /// </summary>
        private List<Revenue> EditWeek(Area site, Action<RevenueEditorPresenter, List<Revenue>> edit)
        {
            RevenueEditorPresenter presenter = null;
            var rows = new List<Revenue>();
            m_program.Container.RegisterInstance<IRevenueEditorView>(SiteScreensTests.View<IRevenueEditorView>()
                .On("AddRevenue", a => { rows.Add((Revenue)a[1]); return null; })
                .On("Display", a => { edit(presenter, rows); return true; }).Object);
            using (presenter = m_program.Container.Resolve<RevenueEditorPresenter>())
            {
                presenter.Display(site, Weekending);
            }

            return rows;
        }

        [Fact]
        public void WeeksRevenueIsEnteredForTheDaysTheSiteWorksAndReadBack()
        {
            RevenueStream source;
            Area site = SiteWithASource(out source);

            List<Revenue> rows = EditWeek(site, (presenter, shown) =>
            {
                Revenue monday = shown.Single(o => o.RevenueDate.DayOfWeek == DayOfWeek.Monday);
                monday.EstimatedRevenueAmount = 500m;
                monday.ActualRevenueAmount = 450m;
                presenter.UpdateRevenue(monday);
                Assert.True(presenter.RequiresSave());
                presenter.Save();
            });

            Assert.Equal(new[] { 3, 4, 5, 6, 7 }, rows.Select(o => o.RevenueDate.Day));
            Revenue read = m_program.Container.Resolve<IRevenueManager>().RetrieveListForWeekending(site.Id, Weekending).Single();
            Assert.Equal(new DateTime(2024, 6, 3), read.RevenueDate);
            Assert.Equal(source.Id, read.RevenueStream.Id);
            Assert.Equal(500m, read.EstimatedRevenueAmount);
            Assert.Equal(450m, read.ActualRevenueAmount);

            rows = EditWeek(site, (presenter, shown) => Assert.False(presenter.RequiresSave()));
            Assert.Equal(500m, rows.Single(o => o.RevenueDate.DayOfWeek == DayOfWeek.Monday).EstimatedRevenueAmount);
        }

        [Fact]
        public void WeeklyAmountIsSpreadOverTheDaysTheSiteWorks()
        {
            RevenueStream source;
            Area site = SiteWithASource(out source);

            EditWeek(site, (presenter, shown) =>
            {
                presenter.CalculateEstimatedRevenuePerDayFromTotal(source.Id, 1000m);
                presenter.Save();
            });

            IEnumerable<Revenue> read = m_program.Container.Resolve<IRevenueManager>().RetrieveListForWeekending(site.Id, Weekending);
            Assert.Equal(new[] { 200m, 200m, 200m, 200m, 200m }, read.OrderBy(o => o.RevenueDate).Select(o => o.EstimatedRevenueAmount));
            Assert.All(read, o => Assert.Equal("Fixed Weekly Amount", o.SystemComments));
        }

        [Fact]
        public void SiteIsLinkedToAForecastTemplateAndForecastForItsStreams()
        {
            RevenueStream source;
            Area site = SiteWithASource(out source);
            var forecasts = m_program.Container.Resolve<IRevenueForecastManager>();
            var template = new RevenueForecastDailyConfig(SiteScreensTests.NewName("Last week")) { GroupId = m_program.GroupId, BasedOnMethod = RevenueForecastMethodType.LastWeek, DaysToApply = 127 };
            forecasts.Create(template);

            RevenueForecastSitePresenter presenter = null;
            RevenueForecastSiteMapping shown = null;
            var selected = new List<RevenueForecastSiteMapping>();
            IEnumerable<RevenueForecastDailyConfig> templates = null;
            m_program.Container.RegisterInstance<IRevenueForecastSiteView>(SiteScreensTests.View<IRevenueForecastSiteView>()
                .On("SetDailyForecastConfigList", a => { templates = (IEnumerable<RevenueForecastDailyConfig>)a[0]; return null; })
                .On("AddSiteMapping", a =>
                {
                    var mapping = (RevenueForecastSiteMapping)a[0];
                    if (mapping.Site.Id == site.Id)
                    {
                        shown = mapping;
                        Assert.True((bool)a[1]);
                    }

                    return null;
                })
                .On("get_SelectedMapping", a => selected)
                .On("Display", a =>
                {
                    presenter.SetDailyConfig(shown, templates.Single(o => o.Id == template.Id));
                    selected.Add(shown);
                    return true;
                }).Object);
            List<RevenueForecastSiteMapping> toForecast;
            using (presenter = m_program.Container.Resolve<RevenueForecastSitePresenter>())
            {
                toForecast = presenter.Display(site.Id).ToList();
            }

            Assert.Equal("<None>", templates.First().Description);
            Assert.Equal(source.Id, toForecast.Single().RevenueStreams.Single().Id);
            Assert.Equal(template.Id, forecasts.RetrieveSiteConfigurationList(m_program.User.Id, m_program.GroupId).Single(o => o.Site.Id == site.Id).DailyConfig.Id);
        }
    }
}
