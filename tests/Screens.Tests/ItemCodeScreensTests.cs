using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Penalties;
using Workforce.LorlaTor.Core.Registration;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The payroll product's item codes and their links to wage categories and penalties, driven
    /// through the presenters as their forms do (the link editor's form chooses the penalty and day
    /// type that the presenter selects, as its lists do when the user chooses them).
    /// </summary>
    [Collection("Program")]
    public class ItemCodeScreensTests
    {
        private readonly ProgramFixture m_program;

        public ItemCodeScreensTests(ProgramFixture program)
        {
            m_program = program;
        }

        /// <summary>
        /// The item code editor with a test view that keeps the codes and categories shown and what
        /// may be edited, answers prompts with yes, and whose Display does what the user does.
        /// </summary>
        private Dictionary<string, bool> EditCodes(IUnityContainer session, List<string> prompts, Action<ItemCodeItemEditorPresenter, List<ItemCode>, List<PayItemCategory>> user)
        {
            var codes = new List<ItemCode>();
            var categories = new List<PayItemCategory>();
            var editable = new Dictionary<string, bool>();
            ItemCodeItemEditorPresenter attached = null;
            var doing = new ViewUser();
            var view = TestViews.Quiet<IItemCodeItemEditorView>()
                .On("AttachPresenter", a => { attached = (ItemCodeItemEditorPresenter)a[0]; return null; })
                .On("AddItemCode", a => { codes.Add((ItemCode)a[0]); return null; })
                .On("RemoveItemCode", a => { codes.Remove((ItemCode)a[0]); return null; })
                .On("AddCategory", a => { categories.Add((PayItemCategory)a[0]); return null; })
                .On("DisplayPrompt", a => { prompts.Add((string)a[0]); return true; })
                .On("Display", a => doing.Does(() => user(attached, codes, categories), true));
            foreach (string name in new[] { "IsAddEnabled", "IsRemoveEnabled", "CanEditDescription", "CanEditCategory" })
            {
                string member = name;
                view.On("set_" + member, a => { editable[member] = (bool)a[0]; return null; });
            }

            session.RegisterInstance<IItemCodeItemEditorView>(view.Object);
            using (var presenter = session.Resolve<ItemCodeItemEditorPresenter>())
            {
                presenter.Display();
            }

            doing.ThrowFailure();
            return editable;
        }

        [Fact]
        public void ItemCodeIsAddedWithItsCategoryAndFlagsThenRemovedThoughLinked()
        {
            var week = new PayrollWeekRows(m_program);
            string code = "K" + week.Name;
            var prompts = new List<string>();
            EditCodes(week.Session, prompts, (presenter, codes, categories) =>
            {
                Assert.Equal(new[] { "Ordinary", "Allowance", "Other Deduction", "Overtime", "Leave", "Earnings", "Reimbursement" }, categories.Select(o => o.Description));
                presenter.NewItemCode();
                ItemCode added = codes.Last();
                Assert.Equal((int)ItemCodeCategory.Ordinary, added.CategoryId);
                presenter.SetItemCode(added, code);
                presenter.SetCategoryId(added, (int)ItemCodeCategory.Allowance);
                presenter.SetDeduction(added, true);
                presenter.SetSuperGuarantee(added, true);
                presenter.Save();
            });

            IItemCodeManager itemCodes = week.Session.Resolve<IPayrollInterface>().ItemCodeManager;
            ItemCode saved = itemCodes.Retrieve(code);
            Assert.Equal(new object[] { (int)ItemCodeCategory.Allowance, true, false, true },
                new object[] { saved.CategoryId, saved.IsDeduction, saved.IsAfterTax, saved.IsSuperGuarantee });
            itemCodes.LinkCode(saved, new WageRate(week.WageRateId), new WageClassification(Guid.Empty, 0, 0, "<All>"), new Penalty(Guid.Empty, "<All>"), new DayType(0, "<All>"), 0);

            EditCodes(week.Session, prompts, (presenter, codes, categories) =>
            {
                presenter.Remove(codes.Single(o => o.Code == code));
                presenter.Save();
            });
            Assert.Equal(new[] { "Are you sure you wish to remove this item code?", "Item Code is Currently Linked are you sure you wish to continue?" }, prompts);
            Assert.Null(itemCodes.Retrieve(code));
        }

        /// <summary>
        /// New codes are told apart until they are saved: each added before one Save is created, and
        /// one added and removed again is not.
        /// </summary>
        [Fact]
        public void EveryCodeAddedBeforeOneSaveIsKept()
        {
            IUnityContainer session = m_program.SessionWithProduct(PayrollInterfaceType.MyobPowerPay);
            string name = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            EditCodes(session, new List<string>(), (presenter, codes, categories) =>
            {
                foreach (string code in new[] { "A", "B", "C" })
                {
                    presenter.NewItemCode();
                    presenter.SetItemCode(codes.Last(), code + name);
                }

                presenter.Remove(codes.Last());
                presenter.Save();
            });

            IItemCodeManager itemCodes = session.Resolve<IPayrollInterface>().ItemCodeManager;
            Assert.Equal(new[] { true, true, false }, new[] { "A", "B", "C" }.Select(o => itemCodes.Retrieve(o + name) != null));
        }

        /// <summary>
        /// Xero's item codes come from Xero: none is added there, and only their category is edited.
        /// </summary>
        [Fact]
        public void XerosItemCodesAreNotAddedAndOnlyTheirCategoryEdited()
        {
            Dictionary<string, bool> editable = EditCodes(m_program.SessionWithProduct(PayrollInterfaceType.Xero), new List<string>(), (presenter, codes, categories) => { });
            Assert.Equal(new object[] { false, false, true, true },
                new object[] { editable["IsAddEnabled"], editable["CanEditDescription"], editable["CanEditCategory"], editable["IsRemoveEnabled"] });
        }

        [Fact]
        public void ItemCodesAreLinkedToAWageCategoryAndToAPartOfAPenalty()
        {
            var week = new PayrollWeekRows(m_program);
            IItemCodeManager itemCodes = week.Session.Resolve<IPayrollInterface>().ItemCodeManager;
            var ordinary = new ItemCode { Code = "O" + week.Name, CategoryId = (int)ItemCodeCategory.Ordinary };
            var overtime = new ItemCode { Code = "T" + week.Name, CategoryId = (int)ItemCodeCategory.Overtime };
            itemCodes.Create(ordinary);
            itemCodes.Create(overtime);

            var rates = new List<WageRate>();
            var penalties = new List<Penalty>();
            var codes = new List<ItemCode>();
            var shownCodes = new List<string>();
            var subTargets = new List<string>();
            bool subTargetEnabled = false;
            ItemCodeLinkEditorPresenter attached = null;
            var doing = new ViewUser();
            var view = TestViews.Quiet<IItemCodeLinkEditorView>()
                .On("AttachPresenter", a => { attached = (ItemCodeLinkEditorPresenter)a[0]; return null; })
                .On("AddWageRate", a => { rates.Add((WageRate)a[0]); return null; })
                .On("AddPenalty", a => { penalties.Add((Penalty)a[0]); return null; })
                .On("AddItemCode", a => { codes.Add((ItemCode)a[0]); return null; })
                .On("SelectItemCode", a => { shownCodes.Add((string)a[0]); return null; })
                .On("SetSubTargets", a => { subTargets.Clear(); subTargets.AddRange((IEnumerable<string>)a[0]); return null; })
                .On("set_IsSubTargetEnabled", a => { subTargetEnabled = (bool)a[0]; return null; })
                .On("SelectPenalty", a => { attached.SelectPenalty((Penalty)a[0]); return null; })
                .On("SelectDayType", a => { attached.SelectDayType((DayType)a[0]); return null; })
                .On("get_IsSubTargetEnabled", a => subTargetEnabled)
                .On("Display", a => doing.Does(() =>
                {
                    WageRate rate = rates.Single(o => o.Id == week.WageRateId);
                    Assert.True(attached.IsVisible(rate));
                    attached.SelectWageRate(rate);
                    attached.SelectItemCode(codes.Single(o => o.Id == ordinary.Id));

                    attached.SelectWageRate(rates.First());
                    attached.SelectPenalty(penalties.Single(o => o.Id == week.OvertimeId));
                    Assert.Equal(3, subTargets.Count);
                    attached.SelectSubTargetId(2);
                    attached.SelectItemCode(codes.Single(o => o.Id == overtime.Id));

                    attached.SelectWageRate(rate);
                    Assert.Equal(ordinary.Code, shownCodes.Last());
                }, true));
            week.Session.RegisterInstance<IItemCodeLinkEditorView>(view.Object);

            using (var presenter = week.Session.Resolve<ItemCodeLinkEditorPresenter>())
            {
                presenter.Display();
            }

            doing.ThrowFailure();
            var all = new WageClassification(Guid.Empty, 0, 0, "<All>");
            var anyDay = new DayType(0, "<All>");
            Assert.Equal(ordinary.Code, itemCodes.RetrieveCode(new WageRate(week.WageRateId), new WageClassification(week.LevelId), new Penalty(Guid.Empty, "<All>"), anyDay, 0));
            Assert.Equal(overtime.Code, itemCodes.RetrieveCode(new WageRate(week.WageRateId), all, new Penalty(week.OvertimeId, week.Overtime), anyDay, 2));
            Assert.Equal(string.Empty, itemCodes.RetrieveCode(new WageRate(week.WageRateId), all, new Penalty(week.OvertimeId, week.Overtime), anyDay, 3));
            Assert.True(itemCodes.IsLinked(ordinary) && itemCodes.IsLinked(overtime));
        }
    }
}
