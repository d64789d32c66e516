-- The site's tables and the stored procedures that its user and user-group functions call.
-- Every procedure sets returnStatus and returnValue: '0' and '' when it did its work; '1' and a
-- short reason when a change finds no matching row, a name is taken or the control is unknown.

CREATE TABLE Users (
    iUserID        INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    sUserName      VARCHAR(128) NOT NULL UNIQUE,
    sEmail         VARCHAR(256) NOT NULL,
    sFullName      VARCHAR(256) NOT NULL,
    sAddress       VARCHAR(512) NOT NULL,
    sPassword      VARCHAR(256) NULL,
    iEntityTypeID  INT NOT NULL DEFAULT 0,
    iLocalID       INT NOT NULL,
    sAccountInfo   VARCHAR(512) NOT NULL,
    iGroupID       INT NOT NULL,
    sActive        VARCHAR(1) NOT NULL,
    tDateCreated   DATETIME NOT NULL,
    tDateModified  DATETIME NOT NULL
);

CREATE TABLE UserGroups (
    iGroupID          INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    sGroupName        VARCHAR(128) NOT NULL UNIQUE,
    sDescription      VARCHAR(512) NOT NULL,
    iLevel            INT NOT NULL,
    fkUserID          INT NOT NULL,
    sActive           VARCHAR(1) NOT NULL,
    sPassword         VARCHAR(256) NULL,
    tDateCreated      DATETIME NOT NULL,
    tDateModified     DATETIME NOT NULL,
    tDateLastChanged  DATETIME NOT NULL
);

DELIMITER //

CREATE PROCEDURE select_user_active_other_level(
    IN strSPControl VARCHAR(64), IN strUserG1 VARCHAR(256), IN strUserG2 VARCHAR(256), IN strUserG3 VARCHAR(256),
    OUT returnValue VARCHAR(256), OUT returnStatus VARCHAR(1))
BEGIN
    SET returnStatus = '0', returnValue = '';
    IF strSPControl = 'select_user_active_other_level' THEN
        SELECT CAST(u.iUserID AS CHAR) AS iUserID, u.sEmail, u.sUserName AS sUsername,
               CAST(u.iEntityTypeID AS CHAR) AS sEntityType, u.sActive,
               IFNULL(CAST(g.iLevel AS CHAR), '') AS sMyLevel
        FROM Users u LEFT JOIN UserGroups g ON g.iGroupID = u.iGroupID
        WHERE u.iUserID = strUserG2;
    ELSE
        SET returnStatus = '1', returnValue = 'unknown control';
    END IF;
END //

CREATE PROCEDURE select_user_record(
    IN strSPControl VARCHAR(64), IN strUserG1 VARCHAR(256), IN strUserG2 VARCHAR(256), IN strUserG3 VARCHAR(256),
    OUT returnValue VARCHAR(256), OUT returnStatus VARCHAR(1))
BEGIN
    SET returnStatus = '0', returnValue = '';
    IF strSPControl = 'select_user_record' THEN
        SELECT CAST(iUserID AS CHAR) AS iUserID, sEmail, sFullName, sAddress, sPassword,
               CAST(iEntityTypeID AS CHAR) AS iEntityTypeID, sUserName, iLocalID, sAccountInfo,
               tDateCreated, sActive, tDateModified, iGroupID
        FROM Users WHERE iUserID = strUserG2;
    ELSE
        SET returnStatus = '1', returnValue = 'unknown control';
    END IF;
END //

CREATE PROCEDURE Users(
    IN strSPControl VARCHAR(64), IN strUserG1 VARCHAR(256), IN strUserG2 VARCHAR(256), IN strUserG3 VARCHAR(256),
    IN strUsername VARCHAR(128), IN strEmail VARCHAR(256), IN strFullname VARCHAR(256), IN strAddress VARCHAR(512),
    IN strLocalID VARCHAR(32), IN strAccountInfo VARCHAR(512), IN strGroupID VARCHAR(32), IN strActive VARCHAR(1),
    IN strWhere VARCHAR(256), OUT returnValue VARCHAR(256), OUT returnStatus VARCHAR(1))
BEGIN
    SET returnStatus = '0', returnValue = '';
    CASE
    WHEN strSPControl = 'select_all_user_ids' THEN
        SELECT CAST(iUserID AS CHAR) AS iUserID FROM Users ORDER BY iUserID;
    WHEN strSPControl = 'insert_user' THEN
        IF EXISTS (SELECT 1 FROM Users WHERE sUserName = strUsername) THEN
            SET returnStatus = '1', returnValue = 'user name taken';
        ELSE
            INSERT INTO Users (sUserName, sEmail, sFullName, sAddress, sPassword, iLocalID, sAccountInfo,
                               iGroupID, sActive, tDateCreated, tDateModified)
            VALUES (strUsername, strEmail, strFullname, strAddress, strWhere, strLocalID, strAccountInfo,
                    strGroupID, strActive, NOW(), NOW());
        END IF;
    WHEN strSPControl = 'reset_other_user' THEN
        IF NOT EXISTS (SELECT 1 FROM Users WHERE sUserName = strUsername) THEN
            SET returnStatus = '1', returnValue = 'no such user';
        ELSE
            UPDATE Users SET sPassword = NULLIF(strWhere, ''), tDateModified = NOW() WHERE sUserName = strUsername;
        END IF;
    WHEN strSPControl IN ('update_user', 'update_other_user') THEN
        -- update_other_user changes another user's record without that user's password.
        IF NOT EXISTS (SELECT 1 FROM Users WHERE sUserName = strUsername
                       AND (strSPControl = 'update_other_user' OR sPassword = strWhere)) THEN
            SET returnStatus = '1', returnValue = 'no such user or wrong password';
        ELSE
            UPDATE Users SET sEmail = strEmail, sFullName = strFullname, sAddress = strAddress, iLocalID = strLocalID,
                             sAccountInfo = strAccountInfo, iGroupID = strGroupID, sActive = strActive, tDateModified = NOW()
            WHERE sUserName = strUsername;
        END IF;
    WHEN strSPControl = 'delete_user' THEN
        IF NOT EXISTS (SELECT 1 FROM Users WHERE sUserName = strUsername AND sPassword = strWhere) THEN
            SET returnStatus = '1', returnValue = 'no such user or wrong password';
        ELSE
            DELETE FROM Users WHERE sUserName = strUsername;
        END IF;
    ELSE
        SET returnStatus = '1', returnValue = 'unknown control';
    END CASE;
END //

CREATE PROCEDURE select_usergroup_data(
    IN strSPControl VARCHAR(64), IN strUserG1 VARCHAR(256), IN strUserG3 VARCHAR(256),
    OUT returnValue VARCHAR(256), OUT returnStatus VARCHAR(1))
BEGIN
    SET returnStatus = '0', returnValue = '';
    IF strSPControl = 'select_usergroup_data' THEN
        SELECT sGroupName, sDescription, CAST(iLevel AS CHAR) AS iLevel, CAST(fkUserID AS CHAR) AS fkUserID,
               CAST(tDateCreated AS CHAR) AS tDateCreated, CAST(tDateModified AS CHAR) AS tDateModified
        FROM UserGroups WHERE sGroupName = strUserG1 AND fkUserID = strUserG3;
    ELSE
        SET returnStatus = '1', returnValue = 'unknown control';
    END IF;
END //

CREATE PROCEDURE UserGroups(
    IN strSPControl VARCHAR(64), IN strUserG1 VARCHAR(256), IN strUserG3 VARCHAR(256),
    IN strGroupname VARCHAR(128), IN strDescription VARCHAR(512), IN strLevel VARCHAR(32),
    IN strfkUserId VARCHAR(32), IN strActive VARCHAR(1), IN strWhere VARCHAR(256),
    OUT returnValue VARCHAR(256), OUT returnStatus VARCHAR(1))
BEGIN
    SET returnStatus = '0', returnValue = '';
    CASE strSPControl
    WHEN 'select_all_usergroups' THEN
        SELECT sGroupName, sDescription, CAST(iLevel AS CHAR) AS iLevel, fkUserID, sActive, tDateCreated,
               CAST(tDateModified AS CHAR) AS tDateModified, tDateLastChanged
        FROM UserGroups WHERE fkUserID = strUserG3 ORDER BY sGroupName;
    WHEN 'select_all_usergroup_ids' THEN
        SELECT sGroupName FROM UserGroups WHERE fkUserID = strUserG3 ORDER BY sGroupName;
    WHEN 'select_usergroup_names_docu' THEN
        SELECT sGroupName, sDescription, sActive FROM UserGroups WHERE fkUserID = strUserG3 ORDER BY sGroupName;
    WHEN 'insert_usergroup' THEN
        IF EXISTS (SELECT 1 FROM UserGroups WHERE sGroupName = strGroupname) THEN
            SET returnStatus = '1', returnValue = 'group name taken';
        ELSE
            INSERT INTO UserGroups (sGroupName, sDescription, iLevel, fkUserID, sActive, sPassword,
                                    tDateCreated, tDateModified, tDateLastChanged)
            VALUES (strGroupname, strDescription, strLevel, strfkUserId, strActive, strWhere, NOW(), NOW(), NOW());
        END IF;
    WHEN 'update_usergroup' THEN
        IF NOT EXISTS (SELECT 1 FROM UserGroups WHERE sGroupName = strGroupname AND sPassword = strWhere) THEN
            SET returnStatus = '1', returnValue = 'no such group or wrong password';
        ELSE
            UPDATE UserGroups SET sDescription = strDescription, iLevel = strLevel, fkUserID = strfkUserId,
                                  sActive = strActive, tDateModified = NOW(), tDateLastChanged = NOW()
            WHERE sGroupName = strGroupname;
        END IF;
    WHEN 'delete_usergroup' THEN
        IF NOT EXISTS (SELECT 1 FROM UserGroups WHERE sGroupName = strGroupname AND sPassword = strWhere) THEN
            SET returnStatus = '1', returnValue = 'no such group or wrong password';
        ELSE
            DELETE FROM UserGroups WHERE sGroupName = strGroupname;
        END IF;
    ELSE
        SET returnStatus = '1', returnValue = 'unknown control';
    END CASE;
END //

DELIMITER ;
