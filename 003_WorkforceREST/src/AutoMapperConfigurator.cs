/*
 * Registers, once per process, every AutoMapper map that converts between the REST DTOs and the
 * core domain types, mostly from DTO to domain. The static Mapper holds these maps, so Configure
 * must run before any Mapper.Map call that uses them. Most pairs copy members by matching names.
 * The rest rename members, skip them, decode Base64 text into byte arrays, or build domain objects
 * from bare ids. A few maps finish the object in an AfterMap step by calling domain methods rather
 * than setting members directly.
 */
using AutoMapper;
using System;
using Workforce.LorlaTor.Core;
using Workforce.REST.DTO;

namespace Workforce.REST
{
  public static class AutoMapperConfigurator
  {
    #region Fields

    private static bool mIsConfigured;

    #endregion

    #region Methods

    public static void Configure()
    {
      // The flag is set only after the last map is registered, so a call that throws partway
      // leaves it false and a later call runs every registration again.
      if (!mIsConfigured)
      {

        // Every DateTime-to-string member in any registered map goes through this converter.
        Mapper.CreateMap<DateTime, string>()
            .ConvertUsing(new DateTimeCustomConverter());

        // Site is a new Area built from the id alone, with no lookup of the area's other data.
        Mapper.CreateMap<CalendarBlockedRangeDTO, CalendarBlockedRange>()
            .ForMember(o => o.Site, opt =>
                opt.MapFrom(src => new Area(src.SiteId)));

        Mapper.CreateMap<LeaveRequestResponseDTO, LeaveRequestResponse>();

        Mapper.CreateMap<UareUDTO, UareU>();

        // ParentId and SuperAreaId are paired in both directions, so an area keeps its parent link
        // across a round trip.
        Mapper.CreateMap<AreaDTO, Area>()
            .ForMember(o => o.SuperAreaId, opt =>
                opt.MapFrom(src => src.ParentId));

        Mapper.CreateMap<Area, AreaDTO>()
            .ForMember(o => o.ParentId, opt =>
                opt.MapFrom(src => src.SuperAreaId));

        Mapper.CreateMap<EmployeeUnavailableRecordDTO, EmployeeUnavailableRecord>();

        Mapper.CreateMap<EmployeeMessageDTO, EmployeeMessage>();

        Mapper.CreateMap<ProxyDTO, Proxy>();


        // The same DTO maps to both the interface and the concrete BaseCode, so callers may ask
        // for either destination.
        Mapper.CreateMap<CodeDTO, ICode>();
        Mapper.CreateMap<CodeDTO, BaseCode>();
        Mapper.CreateMap<ICode, CodeDTO>();

        Mapper.CreateMap<BreakTimeSetupDetailDTO, BreakTimeSetupDetail>();
        // After the member copy, each detail goes through the map above and is stored under its
        // BreakNumber. An empty Details list adds nothing, and a null list throws in the foreach.
        Mapper.CreateMap<BreakTimeSetupDTO, BreakTimeSetup>()
            .AfterMap((s, d) =>
            {
              foreach (BreakTimeSetupDetailDTO detail in s.Details)
              {
                d.SetBreakSetup(detail.BreakNumber, Mapper.Map<BreakTimeSetupDetail>(detail));
              }
            });

        // FromBase64String throws on null or malformed text; for example, "AQID" becomes the bytes
        // 1, 2, 3.
        Mapper.CreateMap<SecurityGroupDTO, SecurityGroup>()
            .ForMember(o => o.UpdateNumber, opt => opt.Ignore())
            .ForMember(o => o.AccessKey, opt =>
                opt.MapFrom(src => Convert.FromBase64String(src.AccessKey)));

        // Ignored members keep whatever the new SecurityUser starts with, so a DTO never sets
        // Password or Departments.
        Mapper.CreateMap<SecurityUserDTO, SecurityUser>()
            .ForMember(o => o.UpdateNumber, opt => opt.Ignore())
            .ForMember(o => o.Password, opt => opt.Ignore())
            .ForMember(o => o.UpdateNumber, opt => opt.Ignore())
            .ForMember(o => o.Departments, opt => opt.Ignore())
            .ForMember(o => o.PointOfSaleUser, opt => opt.Ignore());

        Mapper.CreateMap<LeaveDTO, Leave>();

        Mapper.CreateMap<DayTypeDTO, DayType>()
            .ForMember(o => o.UpdateNumber, opt => opt.Ignore())
            .ForMember(o => o.Active, opt => opt.MapFrom(src => src.IsActive));

        // Features travels as Base64 text and is decoded here, then encoded back by the reverse
        // map below.
        Mapper.CreateMap<FingerprintDTO, Fingerprint>()
            .ForMember(o => o.Features, opt =>
                opt.MapFrom(src => Convert.FromBase64String(src.Features)));

        Mapper.CreateMap<Fingerprint, FingerprintDTO>()
            .ForMember(o => o.Features, opt =>
                opt.MapFrom(src => Convert.ToBase64String(src.Features)));

        Mapper.CreateMap<SiteTargetDTO, SiteTarget>()
            .ForMember(o => o.DaysOfOperation, opt => opt.Ignore());

        Mapper.CreateMap<GracePeriodDTO, GracePeriod>();
        Mapper.CreateMap<DeviceTypeDTO, DeviceType>();
        Mapper.CreateMap<KioskDTO, Kiosk>();

        // The DTO's default classification is not copied as a member. If present, it is appended
        // to EmployeeTypeClassification with the flag true after the member copy.
        Mapper.CreateMap<EmployeeDTO, Employee>()
            .ForMember(o => o.DefaultClassification, opt => opt.Ignore())
            .AfterMap((s, d) =>
            {
              if (s.DefaultClassification != null)
              {
                d.EmployeeTypeClassification.Add(new EmployeeTypeClassification(
                    s.DefaultClassification.EmployeeTypeId,
                    s.DefaultClassification.WageRateClassificationId, true));
              }
            });

        Mapper.CreateMap<RosterTimeSpanDTO, RosterTimeSpan>();
        Mapper.CreateMap<RosterTimeSpan, RosterTimeSpanDTO>();
        Mapper.CreateMap<RosterDateTimeDTO, RosterDateTime>();
        // The approval members are skipped here so that AfterMap can set them through Approve
        // instead.
        Mapper.CreateMap<RosterDetailDTO, RosterDetail>()
            .ForMember(o => o.ApproveDateTime, opt => opt.Ignore())
            .ForMember(o => o.ApprovingUser, opt => opt.Ignore())
            .ForMember(o => o.Worked, opt => opt.MapFrom(src => src.IsWorked))
            .AfterMap((s, d) =>
            {
              // Approve runs only when the approver exists with a non-empty id and the date text
              // is non-empty. DateTime.Parse uses the current culture and throws on unparseable
              // text.
              if (s.ApprovingUser != null &&
                  s.ApprovingUser.Id != Guid.Empty &&
                  !String.IsNullOrEmpty(s.ApproveDateTime) &&
                  !String.IsNullOrEmpty(s.ApproveDateTime))
              {
                // The approver goes through the SecurityUser map, so its ignored members, Password
                // included, are not filled.
                d.Approve(DateTime.Parse(s.ApproveDateTime), Mapper.Map<SecurityUser>(s.ApprovingUser));
              }
            });
        Mapper.CreateMap<SecurityGroup, SecurityGroupDTO>()
            .ForMember(o => o.AccessKey, opt =>
                opt.MapFrom(src => Convert.ToBase64String(src.AccessKey)));
        Mapper.CreateMap<SecurityGroupDTO, SecurityGroup>()
            .ForMember(o => o.UpdateNumber, opt => opt.Ignore())
            .ForMember(o => o.AccessKey, opt =>
                opt.MapFrom(src => Convert.FromBase64String(src.AccessKey)));

        Mapper.CreateMap<SecurityUser, SecurityUserDTO>();

        Mapper.CreateMap<DayType, DayTypeDTO>();
        // A second CreateMap for the same pair returns the map made above, so its rules stay: IsActive
        // is copied to Active and UpdateNumber is ignored.
        Mapper.CreateMap<DayTypeDTO, DayType>();

        // Employee is built from the id alone; the reverse map below sends back only Employee.Id.
        Mapper.CreateMap<EmployeeLeaveRequestDTO, EmployeeLeaveRequest>()
            .ForMember(o => o.Employee, opt =>
                opt.MapFrom(src => new Employee(src.EmployeeId)));
        Mapper.CreateMap<EmployeeLeaveRequest, EmployeeLeaveRequestDTO>()
            .ForMember(o => o.EmployeeId, opt =>
                opt.MapFrom(src => src.Employee.Id));

        Mapper.CreateMap<CalendarEmployeeDTO, CalendarEmployee>()
            .ForMember(o => o.ApprovedBy, opt =>
                opt.MapFrom(src => new SecurityUser { Id = src.ApprovedBy }));

        Mapper.CreateMap<CalendarPublicDTO, CalendarPublic>()
            .ForMember(o => o.UpdateNumber, opt => opt.Ignore());

        Mapper.CreateMap<EmployeeMessageRecipientDTO, EmployeeMessageRecipient>();
        Mapper.CreateMap<EmployeeMessageRecipient, EmployeeMessageRecipientDTO>();
        // The kiosk request types map only from domain to DTO.
        Mapper.CreateMap<KioskBreakRequest, KioskBreakRequestDTO>();
        Mapper.CreateMap<KioskActivityRequest, KioskActivityRequestDTO>();
        Mapper.CreateMap<SimpleEmployeeDTO, SimpleEmployee>();
        Mapper.CreateMap<EmployeeLeaveAuditLogDTO, EmployeeLeaveAuditLog>();
        Mapper.CreateMap<RosterDetailSummaryDTO, RosterDetailSummary>();

        mIsConfigured = true;
      }
    }

    #endregion
  }
}
