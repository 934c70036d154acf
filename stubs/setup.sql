-- Stand-in for the SQL Server side that the program expects to find, applied to MariaDB by
-- start.sh (again on every start, harmlessly): its schemas, which are MariaDB databases, the
-- login that the SQL Server stand-in uses, and the repository procedure of the jtts schema.
CREATE DATABASE IF NOT EXISTS dbo;
CREATE DATABASE IF NOT EXISTS jtts;
CREATE USER IF NOT EXISTS 'standin'@'localhost' IDENTIFIED BY 'standin';
GRANT ALL PRIVILEGES ON *.* TO 'standin'@'localhost';

CREATE TABLE IF NOT EXISTS jtts.`JSON Repository` (
    id INT AUTO_INCREMENT PRIMARY KEY,
    label VARCHAR(16) NOT NULL,
    server_name VARCHAR(256),
    database_name VARCHAR(256),
    label_notes TEXT,
    json_file VARCHAR(1024),
    json_content LONGTEXT,
    created DATETIME NOT NULL
);

-- Queues a file into the repository: records the label, the server and database to import into,
-- the notes and the file's path with the file's content as the server reads it from that path,
-- and returns the entry.
DELIMITER //
CREATE OR REPLACE PROCEDURE jtts.`Insert Into JSON Repository`(IN label VARCHAR(16), IN server_name VARCHAR(256),
    IN database_name VARCHAR(256), IN label_notes TEXT, IN json_file VARCHAR(1024))
BEGIN
    DECLARE content LONGTEXT DEFAULT CONVERT(LOAD_FILE(json_file) USING utf8mb4);
    IF content IS NULL THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The server could not read the file.';
    END IF;
    INSERT INTO jtts.`JSON Repository` (label, server_name, database_name, label_notes, json_file, json_content, created)
    VALUES (label, server_name, database_name, label_notes, json_file, content, NOW());
    SELECT * FROM jtts.`JSON Repository` WHERE id = LAST_INSERT_ID();
END //
DELIMITER ;
