using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The wage category screens: the list, a new category, a category's classifications and
    /// rates, and one classification, each driven through its presenter as its form does.
    /// </summary>
    [Collection("Program")]
    public class WageCategoryScreensTests
    {
        private readonly ProgramFixture m_program;

        public WageCategoryScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        private IWageRateManager Rates
        {
            get { return m_program.Container.Resolve<IWageRateManager>(); }
        }

        private static string NewDescription(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        }

        private WageRate SavedCategory(WorkTypeCode workType)
        {
            var rate = new WageRate { Description = NewDescription("Category"), DerivationMethodCode = WageRateDerivationMethod.Classification, WorkType = new WorkType(workType), IsActive = true };
            Rates.Create(rate);
            return rate;
        }

        [Fact]
        public void CategoriesAreListedAllOnAskingAndAnUnusedOneIsRemoved()
        {
            WageRate saved = SavedCategory(WorkTypeCode.Casual);
            var derivations = new Dictionary<Guid, string>();
            int filtered = 0;
            WageCategoryEditorListPresenter attached = null;
            var view = TestViews.Quiet<IWageCategoryEditorListView>()
                .On("AttachPresenter", a => { attached = (WageCategoryEditorListPresenter)a[0]; return null; })
                .On("AddWageCategory", a => { derivations[((WageRate)a[0]).Id] = (string)a[1]; return null; })
                .On("Filter", a => { filtered++; return null; })
                .On("Display", a =>
                {
                    Assert.False(attached.IsVisible(saved));
                    attached.DisplayAll = true;
                    Assert.True(attached.IsVisible(saved));
                    attached.Remove(saved);
                    return true;
                });
            m_program.Container.RegisterInstance<IWageCategoryEditorListView>(view.Object);

            using (var presenter = m_program.Container.Resolve<WageCategoryEditorListPresenter>())
            {
                presenter.DisplayList();
            }

            Assert.Equal("Classification", derivations[saved.Id]);
            Assert.Equal(1, filtered);
            Assert.False(Rates.WageRateExists(saved.Id));
        }

        /// <summary>
        /// The new category dialog with a test view whose Display does what the user does and
        /// that answers with the choices made.
        /// </summary>
        private WageRate Create(string description, WageRateDerivationMethod method, WorkTypeCode workType, Func<WageCategoryCreatePresenter, List<WageRate>, List<WageClassification>, WageRate> chooseBase)
        {
            var workTypes = new List<WorkType>();
            var bases = new List<WageRate>();
            var classifications = new List<WageClassification>();
            WageRate baseRate = null;
            WageCategoryCreatePresenter attached = null;
            var view = TestViews.Quiet<IWageCategoryCreateView>()
                .On("AttachPresenter", a => { attached = (WageCategoryCreatePresenter)a[0]; return null; })
                .On("AddWorkType", a => { workTypes.Add((WorkType)a[0]); return null; })
                .On("ClearWageCategory", a => { bases.Clear(); return null; })
                .On("AddWageCategory", a => { bases.Add((WageRate)a[0]); return null; })
                .On("ClearClassifications", a => { classifications.Clear(); return null; })
                .On("AddWageClassification", a => { classifications.Add((WageClassification)a[0]); return null; })
                .On("get_Description", a => description)
                .On("get_DerivationMethod", a => method)
                .On("get_WorkType", a => workTypes.Single(o => o.Id == (int)workType))
                .On("get_BaseWageRate", a => baseRate)
                .On("get_JuniorWageClassification", a => classifications.FirstOrDefault())
                .On("Display", a =>
                {
                    attached.SetWorkType(workTypes.Single(o => o.Id == (int)workType));
                    attached.SetDerivationMethod(method);
                    baseRate = chooseBase(attached, bases, classifications);
                    return true;
                });
            m_program.Container.RegisterInstance<IWageCategoryCreateView>(view.Object);

            using (var presenter = m_program.Container.Resolve<WageCategoryCreatePresenter>())
            {
                return presenter.Display();
            }
        }

        [Fact]
        public void NewCategoryByClassificationStartsAtLevelOne()
        {
            WageRate existing = SavedCategory(WorkTypeCode.Casual);
            string description = NewDescription("Bar Staff");
            WageRate created = Create(" bar staff" + description.Substring(9), WageRateDerivationMethod.Classification, WorkTypeCode.Casual, (presenter, bases, classifications) =>
            {
                Assert.Equal("Description is already used", presenter.ValidateDescription(existing.Description));
                Assert.StartsWith("Description is a required field.", presenter.ValidateDescription(" "));
                Assert.Equal(string.Empty, presenter.ValidateDescription(description));
                return null;
            });

            WageRate read = Rates.Retrieve(created.Id);
            Assert.Equal(new object[] { description, WageRateDerivationMethod.Classification, (int)WorkTypeCode.Casual }, new object[] { read.Description, read.DerivationMethodCode, read.WorkType.Id });
            Assert.Equal(new[] { "1 Level 1" }, Rates.RetrieveWageClassificationList(created.Id).Select(o => o.Category + " " + o.Description));
        }

        [Fact]
        public void JuniorRatesAreDerivedFromAFullTimeBaseCategory()
        {
            var award = new WageAward { Description = NewDescription("Award") };
            m_program.Container.Resolve<IWageAwardManager>().Save(award);
            WageRate adult = SavedCategory(WorkTypeCode.FullTime);
            adult.WageAward = award;
            Rates.Update(adult.Id, adult);
            WageRate casual = SavedCategory(WorkTypeCode.Casual);

            WageRate junior = Create(NewDescription("Junior"), WageRateDerivationMethod.Specialist, WorkTypeCode.Casual, (presenter, bases, classifications) =>
            {
                Assert.Contains(bases, o => o.Id == adult.Id);
                Assert.DoesNotContain(bases, o => o.Id == casual.Id);
                WageRate chosen = bases.Single(o => o.Id == adult.Id);
                presenter.SetWageCategory(chosen);
                Assert.Equal("Level 1", classifications.Single().Description);
                return chosen;
            });

            WageRate read = Rates.Retrieve(junior.Id);
            Assert.Equal(new object[] { adult.Id, award.Id }, new object[] { read.BaseWageRate.Id, read.WageAward.Id });
            Assert.Equal(new[] { 14, 15, 16, 17, 18, 19, 20, 21 }, Rates.RetrieveWageClassificationList(junior.Id).Select(o => o.Category).OrderBy(o => o));
        }

        /// <summary>
        /// The category's editor with a test view that keeps what the presenter shows and whose
        /// Display does what the user does; the description, award and open age are read back as
        /// shown.
        /// </summary>
        private void Edit(IUnityContainer container, WageRate rate, Action<WageCategoryEditorPresenter, List<WageClassification>> user)
        {
            var shown = new List<WageClassification>();
            string description = null;
            WageCategoryEditorPresenter attached = null;
            var view = TestViews.Quiet<IWageCategoryEditorView>()
                .On("AttachPresenter", a => { attached = (WageCategoryEditorPresenter)a[0]; return null; })
                .On("ClearClassifications", a => { shown.Clear(); return null; })
                .On("AddClassification", a => { shown.Add((WageClassification)a[0]); return null; })
                .On("RemoveClassification", a => { shown.Remove((WageClassification)a[0]); return null; })
                .On("set_Description", a => { description = (string)a[0]; return null; })
                .On("get_Description", a => description)
                .On("get_RateLoadingPercentage", a => 0m)
                .On("get_OpenAge", a => 0)
                .On("get_WageAward", a => new WageAward())
                .On("Display", a => { user(attached, shown); return true; });
            container.RegisterInstance<IWageCategoryEditorView>(view.Object);

            using (var presenter = container.Resolve<WageCategoryEditorPresenter>())
            {
                Assert.NotNull(presenter.Edit(rate));
            }
        }

        [Fact]
        public void ClassificationsAreAddedTheirRatesChangedAndOneRemoved()
        {
            IUnityContainer session = m_program.SessionWithProduct(PayrollInterfaceType.Preceda);
            WageRate saved = SavedCategory(WorkTypeCode.Casual);
            string description = NewDescription("Kitchen");
            Edit(session, saved, (presenter, shown) =>
            {
                Assert.Equal("Level 1", shown.Single().Description);
                presenter.SetDescription("k" + description.Substring(1));
                presenter.AddWageClassification(new WageClassification { Category = 2, Description = "Level 2", Rate = 25m, PayrollCode = "K2" });
                presenter.AddWageClassification(new WageClassification { Category = 3, Description = "Level 3", Rate = 27m });
                presenter.Save();
            });

            Edit(session, saved, (presenter, shown) =>
            {
                WageClassification level2 = shown.Single(o => o.Category == 2);
                level2.Rate = 26.5m;
                presenter.UpdateWageClassification(level2);
                presenter.RemoveWageClassification(shown.Single(o => o.Category == 3));
                presenter.Save();
            });

            Assert.Equal(description, Rates.Retrieve(saved.Id).Description);
            Assert.Equal(new[] { "1 Level 1 0.00 ", "2 Level 2 26.50 K2" },
                Rates.RetrieveWageClassificationList(saved.Id).OrderBy(o => o.Category).Select(o => string.Format("{0} {1} {2:0.00} {3}", o.Category, o.Description, o.Rate, o.PayrollCode)));
        }

        [Fact]
        public void PayrollCodeIsCheckedByThePayrollProductsValidator()
        {
            IUnityContainer session = m_program.SessionWithProduct(PayrollInterfaceType.Preceda);
            Edit(session, SavedCategory(WorkTypeCode.Casual), (presenter, shown) =>
            {
                Assert.Equal(string.Empty, presenter.ValidatePayrollCode("A1"));
                Assert.Contains("no longer than 2 characters", presenter.ValidatePayrollCode("A12"));
            });
        }

        [Fact]
        public void ClassificationIsEditedAndItsLevelRateAndDescriptionChecked()
        {
            var others = new[] { new WageClassification(Guid.NewGuid()) { Category = 1 }, new WageClassification(Guid.NewGuid()) { Category = 2 } };
            var edited = (WageClassification)others[1].Clone();
            int level = 1;
            string caption = null, rateLabel = null;
            WageClassificationEditPresenter attached = null;
            var view = TestViews.Quiet<IWageClassificationEditView>()
                .On("AttachPresenter", a => { attached = (WageClassificationEditPresenter)a[0]; return null; })
                .On("set_ClassificationCaption", a => { caption = (string)a[0]; return null; })
                .On("set_RateLabel", a => { rateLabel = (string)a[0]; return null; })
                .On("get_Classification", a => level)
                .On("get_Description", a => "level three")
                .On("get_Rate", a => 31.25m)
                .On("Display", a =>
                {
                    Assert.Equal("This category is already used in this wage rate", attached.ValidateClassification());
                    level = 3;
                    Assert.Equal(string.Empty, attached.ValidateClassification());
                    Assert.StartsWith("Description is a required field", attached.ValidateDescription(string.Empty));
                    Assert.Equal("Rate is too long.\nPlease provide a percentage amount, at least 0, at most 100.", attached.ValidateRate("100.5"));
                    Assert.Equal(string.Empty, attached.ValidateRate("60"));
                    return true;
                });
            IUnityContainer session = m_program.SessionWithProduct(PayrollInterfaceType.Preceda);
            session.RegisterInstance<IWageClassificationEditView>(view.Object);

            using (var presenter = session.Resolve<WageClassificationEditPresenter>())
            {
                presenter.IsRatePercentBased = true;
                presenter.IsAgedBasedClassification = true;
                Assert.True(presenter.Edit(edited, others));
            }

            Assert.Equal(new object[] { "Age", "%", 3, "Level Three", 31.25m }, new object[] { caption, rateLabel, edited.Category, edited.Description, edited.Rate });
        }
    }
}
