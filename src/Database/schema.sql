-- Tables of the POS database that Terminal Manager reads.

CREATE TABLE IF NOT EXISTS `branch` (
    `wid` INT NOT NULL PRIMARY KEY,
    `name` VARCHAR(100) NOT NULL DEFAULT '',
    `show` TINYINT(1) NOT NULL DEFAULT 1,
    `isremote` TINYINT(1) NOT NULL DEFAULT 0,
    `sqlserver` VARCHAR(100) NOT NULL DEFAULT ''
);

CREATE TABLE IF NOT EXISTS `terminal` (
    `wid` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `terminalno` INT NOT NULL,
    `sqlserver` VARCHAR(100) NOT NULL DEFAULT '',
    `branchid` INT NOT NULL
);

CREATE TABLE IF NOT EXISTS `dbversion` (
    `version` DECIMAL(5,2) NOT NULL PRIMARY KEY
);

CREATE TABLE IF NOT EXISTS `zreading` (
    `wid` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `branchid` INT NOT NULL,
    `terminalno` INT NOT NULL,
    `date` DATETIME NOT NULL,
    `readingdate` DATE NOT NULL,
    `total` DECIMAL(12,2) NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS `posd` (
    `wid` INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    `branchid` INT NOT NULL,
    `terminalno` INT NOT NULL,
    `date` DATETIME NOT NULL,
    `readingdate` DATE NOT NULL,
    `total` DECIMAL(12,2) NOT NULL DEFAULT 0
);
