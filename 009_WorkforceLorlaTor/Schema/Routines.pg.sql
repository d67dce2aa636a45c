-- The server-side routines that the program's SQL calls, written for the SQL Server stand-in
-- (stubs/SqlServerStandIn) in PostgreSQL, loaded after Workforce.sql. The stand-in calls a stored
-- procedure as SELECT * FROM name(param => value, ...), its parameters named like the procedure's
-- without the @ in lower case, and reads output parameters and @RETURN_VALUE from the first row.

-- dbo.RetrieveItemCode(@WageRateId, @ClassificationId, @PenaltyId, @DayTypeId, @SubTargetId, @ApplicationId):
-- the payroll product's item code linked to a pay item. The links keep Guid.Empty/0 for "<All>"; a
-- missing classification, penalty or day type is NULL here. The penalty, day type and sub-target must
-- match; a link for the wage rate and classification wins over one for all of them.
CREATE FUNCTION RetrieveItemCode(wagerateid uuid, classificationid uuid, penaltyid uuid, daytypeid int,
    subtargetid int, applicationid int) RETURNS varchar
    LANGUAGE sql STABLE
    AS $$
SELECT ic.ItemCode FROM ItemCodeLink l
INNER JOIN ItemCode ic ON ic.Id = l.ItemCodeId
WHERE l.ApplicationId = $6 AND l.SubTargetId = $5
AND l.PenaltyId = COALESCE($3, '00000000-0000-0000-0000-000000000000')
AND l.DayTypeId = COALESCE($4, 0)
AND l.WageRateId IN ($1, '00000000-0000-0000-0000-000000000000')
AND l.WageRateDetailId IN (COALESCE($2, '00000000-0000-0000-0000-000000000000'), '00000000-0000-0000-0000-000000000000')
ORDER BY l.WageRateDetailId = '00000000-0000-0000-0000-000000000000', l.WageRateId = '00000000-0000-0000-0000-000000000000'
LIMIT 1
$$;

-- dbo.AreaRevenueForWeek(areaId, siteId, weekending, isActual): the area's share of the site's revenue
-- in the week ending on weekending (actual when isActual is 1, else estimated), through the revenue
-- streams linked to the area (the site's whole revenue, a revenue group or a single stream), as the
-- roster revenue list reads it.
CREATE FUNCTION AreaRevenueForWeek(areaid uuid, siteid uuid, weekending date, isactual int) RETURNS numeric
    LANGUAGE sql STABLE
    AS $$
SELECT COALESCE(SUM(CASE WHEN $4 = 1 THEN r.ActualRevenueAmount ELSE r.EstimatedRevenueAmount END * ars.RevenuePercent), 0)
FROM AreaRevenueStreams ars
INNER JOIN Revenue r ON r.RevenueDate BETWEEN $3 - 6 AND $3
WHERE ars.AreaId = $1
AND r.RevStreamID IN (
    SELECT rs1.Id FROM RevenueStream rs1 WHERE ars.RevenueStreamId = (SELECT Id FROM RevenueStream WHERE RevGroupId IS NULL AND SiteId = $2 LIMIT 1) AND rs1.SiteId = $2
    UNION
    SELECT rs2.Id FROM RevenueStream rs2 WHERE rs2.RevGroupId = ars.RevenueStreamId AND rs2.SiteId = $2
    UNION
    SELECT rs3.Id FROM RevenueStream rs3 WHERE rs3.Id = ars.RevenueStreamId AND rs3.SiteId = $2)
$$;

-- dbo.UserDepartments(@UserId): the areas a user may see: all of them when the user has no area
-- security, else the user's departments and the sites they belong to.
CREATE FUNCTION UserDepartments(userid uuid) RETURNS TABLE (AreaId uuid)
    LANGUAGE sql STABLE
    AS $$
SELECT a.Id FROM Area a
WHERE NOT EXISTS (SELECT 1 FROM SecUser WHERE SecUser.Id = $1 AND SecUser.AreaSecurity = 1)
OR a.Id IN (SELECT d.AreaId FROM SecUserDepartment d WHERE d.SecUserId = $1)
OR a.Id IN (SELECT da.SiteId FROM SecUserDepartment d INNER JOIN Area da ON da.Id = d.AreaId WHERE d.SecUserId = $1)
$$;

-- GetWageRateFromAmount @EmployeeTypeId, @Amount: the classification of the employee type's wage rate
-- that pays the amount, created (next category, the amount as its description) when there is none.
CREATE FUNCTION GetWageRateFromAmount(employeetypeid uuid, amount numeric) RETURNS uuid
    LANGUAGE plpgsql
    AS $$
DECLARE
    rate_id uuid;
    detail_id uuid;
BEGIN
    SELECT WageRateId INTO rate_id FROM EmployeeType WHERE Id = employeetypeid;
    IF rate_id IS NULL THEN
        RETURN NULL;
    END IF;
    SELECT wrd.Id INTO detail_id FROM WageRateDetail wrd WHERE wrd.WageRateId = rate_id AND wrd.Rate = amount LIMIT 1;
    IF detail_id IS NULL THEN
        detail_id := gen_random_uuid();
        INSERT INTO WageRateDetail (Id, WageRateId, Category, Rate, UpdateNumber, Description)
        SELECT detail_id, rate_id, COALESCE(MAX(wrd.Category), 0) + 1, amount, 0, amount::text
        FROM WageRateDetail wrd WHERE wrd.WageRateId = rate_id;
    END IF;
    RETURN detail_id;
END
$$;

-- GetKibanaSyncData @TimeStamp: the changes to upload that were logged after the given one.
CREATE FUNCTION GetKibanaSyncData("timestamp" bigint) RETURNS SETOF KibanaSync
    LANGUAGE sql STABLE
    AS $$
SELECT * FROM KibanaSync WHERE KibanaSyncIdent > $1 ORDER BY KibanaSyncIdent
$$;

-- GetKibanaSyncTimestamp: the newest logged change.
CREATE FUNCTION GetKibanaSyncTimestamp() RETURNS bigint
    LANGUAGE sql STABLE
    AS $$
SELECT COALESCE(MAX(KibanaSyncIdent), 0) FROM KibanaSync
$$;

-- GetLastKibanaSyncTimestamp: the last change uploaded.
CREATE FUNCTION GetLastKibanaSyncTimestamp() RETURNS bigint
    LANGUAGE sql STABLE
    AS $$
SELECT COALESCE(MAX(LastSync), 0) FROM KibanaSyncStatus
$$;

-- SetLastKibanaSyncTimestamp @LastSync: keeps the last change uploaded.
CREATE FUNCTION SetLastKibanaSyncTimestamp(lastsync bigint) RETURNS void
    LANGUAGE sql
    AS $$
DELETE FROM KibanaSyncStatus;
INSERT INTO KibanaSyncStatus (LastSync) VALUES ($1);
$$;

-- dbo.ReportEmployeeList(@UserId): the employees a user may report on, those whose default area is
-- one of the user's departments (dbo.UserDepartments).
CREATE FUNCTION ReportEmployeeList(userid uuid) RETURNS TABLE (EmployeeId uuid)
    LANGUAGE sql STABLE
    AS $$
SELECT e.Id FROM Employee e WHERE e.DefaultAreaId IN (SELECT AreaId FROM UserDepartments($1))
$$;

-- vSelectUserMessageRecipients: whom a message can be sent to, as the message screen picks them: the
-- employees not terminated (RecipientType 0, of their group, RemoteId their point of sale user),
-- the active employee types (1) and the active departments and cost centres (2), whose employees
-- receive it.
CREATE VIEW vSelectUserMessageRecipients AS
SELECT e.Id, e.LastName || ', ' || e.FirstName AS Description, 0 AS RecipientType, 'Employee' AS TypeDescription,
    p.UserId AS RemoteId, e.GroupId
FROM Employee e
LEFT JOIN ifPointOfSaleUser p ON p.Id = e.PointOfSaleUserId
WHERE e.EmployStatusCodeId <> 3
UNION ALL
SELECT et.Id, et.Description, 1, 'Employee Type', NULL, NULL
FROM EmployeeType et
WHERE et.IsActive = 1
UNION ALL
SELECT a.Id, a.Description, 2, 'Area', NULL, a.GroupId
FROM Area a
WHERE a.IsActive = 1 AND a.AreaType IN (2, 3);
