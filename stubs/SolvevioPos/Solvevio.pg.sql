-- Solvevio POS database stand-in: the routines of the point of sale's database that Workforce's SQL on
-- it calls (SolvevioMessageDbManager), written for the SQL Server stand-in in PostgreSQL; loaded after
-- Solvevio.sql.

-- dbo.getThisSiteID(): the point of sale site of this database.
CREATE FUNCTION getThisSiteID() RETURNS int
    LANGUAGE plpgsql STABLE
    AS $$
BEGIN
    RETURN (SELECT ThisSiteID FROM Company WHERE CompanyID = 1);
END
$$;

-- SaveUserMessage: saves a message (a new one when @MessageId is empty) and its recipients, the
-- comma-separated point of sale user ids of @RecipientList; hands back the message id and a return
-- value of 1 (0 when it failed).
CREATE FUNCTION SaveUserMessage(INOUT messageid uuid, siteid int, messagetype int, subject text, message text,
    importance int, fromuserid int, messageexpiry timestamp, messagedate timestamp, sentstatus int,
    recipientlist text, OUT return_value int)
    LANGUAGE plpgsql
    AS $$
BEGIN
    IF messageid IS NULL OR messageid = '00000000-0000-0000-0000-000000000000' THEN
        messageid := gen_random_uuid();
    END IF;
    DELETE FROM UserMessagesRecipients r WHERE r.MessageId = SaveUserMessage.messageid AND r.SiteId = SaveUserMessage.siteid;
    DELETE FROM UserMessages m WHERE m.MessageId = SaveUserMessage.messageid AND m.SiteId = SaveUserMessage.siteid;
    INSERT INTO UserMessages (MessageId, SiteId, SentStatus, MessageDate, MessageType, Subject, Message, Importance, FromUserId, MessageExpiry)
    VALUES (SaveUserMessage.messageid, SaveUserMessage.siteid, SaveUserMessage.sentstatus, SaveUserMessage.messagedate,
        SaveUserMessage.messagetype, SaveUserMessage.subject, SaveUserMessage.message, SaveUserMessage.importance,
        SaveUserMessage.fromuserid, SaveUserMessage.messageexpiry);
    INSERT INTO UserMessagesRecipients (MessageId, SiteId, UserId, Status, IgnoredCount)
    SELECT SaveUserMessage.messageid, SaveUserMessage.siteid, u::int, 0, 0
    FROM unnest(string_to_array(NULLIF(recipientlist, ''), ',')) AS u;
    return_value := 1;
EXCEPTION WHEN OTHERS THEN
    return_value := 0;
END
$$;
