-- The MariaDB account the program signs in with. Pick your own password here and put the same
-- user and password in the "MySQL-MariaDB" server details the program reads at sign-in.
CREATE USER 'centurion'@'%' IDENTIFIED BY 'centurion';
GRANT SELECT, INSERT, UPDATE, DELETE ON app_identities.* TO 'centurion'@'%';
GRANT SELECT, INSERT, UPDATE, DELETE ON app_workflow.* TO 'centurion'@'%';
GRANT SELECT, INSERT, UPDATE, DELETE ON app_defaults.* TO 'centurion'@'%';
GRANT SELECT, INSERT, UPDATE, DELETE ON app_utilities.* TO 'centurion'@'%';
GRANT SELECT, INSERT, UPDATE, DELETE ON documents.* TO 'centurion'@'%';
GRANT SELECT, INSERT, UPDATE, DELETE ON orders.* TO 'centurion'@'%';
