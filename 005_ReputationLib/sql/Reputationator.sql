-- The reputation store: one row per member, category and scrape. Written in SQL that both
-- SQL Server and MariaDB/MySQL accept. rep_points_earned is the change from the member's
-- last value of the same category on an earlier day.
CREATE TABLE Reputations (
    rep_member_id INT NOT NULL,
    rep_category VARCHAR(20) NOT NULL,
    rep_value INT NOT NULL,
    rep_points_earned INT NOT NULL,
    rep_time_scraped DATETIME NOT NULL,
    PRIMARY KEY (rep_member_id, rep_category, rep_time_scraped)
);
