-- Databases, tables and starting rows the program reads and writes (MariaDB, utf8mb4).
-- Values come back to the program as text: BOOLEAN columns as "true"/"false", JSON columns as JSON text.
-- Dates and prices are stored as the text the program writes (culture-formatted), so they are VARCHAR.

CREATE DATABASE app_identities CHARACTER SET utf8mb4;
USE app_identities;
CREATE TABLE users (id INT AUTO_INCREMENT PRIMARY KEY, username VARCHAR(255), fullname VARCHAR(255), job_title VARCHAR(255), company VARCHAR(255),
  status BOOLEAN, permission_level INT, permission_access TEXT, orders LONGTEXT DEFAULT '{}', personal_settings LONGTEXT DEFAULT '{"TestSettings":"false"}');
CREATE TABLE customers (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255), owner VARCHAR(255), main_contact VARCHAR(255), matur INT, discount INT,
  status BOOLEAN, address VARCHAR(255), contacts LONGTEXT DEFAULT '{}', orders LONGTEXT DEFAULT '{}');
INSERT INTO users (username, fullname, job_title, status, permission_level) VALUES ('admin', 'Administrátor', 'Administrátor', TRUE, 4);

CREATE DATABASE app_workflow CHARACTER SET utf8mb4;
USE app_workflow;
CREATE TABLE priorities (id INT AUTO_INCREMENT PRIMARY KEY, value VARCHAR(255), colour VARCHAR(255));
CREATE TABLE statuses (id INT AUTO_INCREMENT PRIMARY KEY, value VARCHAR(255));
CREATE TABLE evidence_contact_types (id VARCHAR(255) PRIMARY KEY, name VARCHAR(255));
CREATE TABLE work_machine_types (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE material_item_types (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE work_item_types (id INT AUTO_INCREMENT PRIMARY KEY, value VARCHAR(255));
-- Ids must run 1, 2, 3 … without gaps (the order screen selects id - 1); a cancelled order gets priority 5 and status 99.
INSERT INTO priorities (id, value, colour) VALUES (1, 'Nejvyšší', '255,99,71'), (2, 'Vysoká', '255,160,122'), (3, 'Normální', '255,236,139'), (4, 'Nízká', '255,255,255'), (5, 'Zrušená', '192,192,192');
INSERT INTO statuses (id, value) VALUES (1, 'Nová'), (2, 'Ve výrobě'), (3, 'Dokončená'), (99, 'Zrušená');
-- What a new order and a new work item offer to begin with (the settings screen adds more).
INSERT INTO evidence_contact_types (id, name) VALUES ('telefon', 'Telefon'), ('e-mail', 'E-mail'), ('osobně', 'Osobně');
INSERT INTO work_machine_types (name) VALUES ('Tiskárna');
INSERT INTO material_item_types (name) VALUES ('Plast');
INSERT INTO work_item_types (value) VALUES ('Laminace');

CREATE DATABASE app_defaults CHARACTER SET utf8mb4;
USE app_defaults;
CREATE TABLE vyroba_general (id VARCHAR(255) PRIMARY KEY, value VARCHAR(255));
INSERT INTO vyroba_general (id, value) VALUES ('VyrobaCompletedItem', '34,139,34');

CREATE DATABASE app_utilities CHARACTER SET utf8mb4;
USE app_utilities;
CREATE TABLE news (id INT AUTO_INCREMENT PRIMARY KEY, date VARCHAR(255), text TEXT, author VARCHAR(255), visible BOOLEAN);
CREATE TABLE news_archive (id INT AUTO_INCREMENT PRIMARY KEY, date VARCHAR(255), text TEXT, author VARCHAR(255), archived VARCHAR(255));

CREATE DATABASE documents CHARACTER SET utf8mb4;
USE documents;
CREATE TABLE nabidky (id INT AUTO_INCREMENT PRIMARY KEY, status VARCHAR(255), order_id INT, author INT, platnost INT, vystaveni VARCHAR(255),
  price_untaxed VARCHAR(255), tax VARCHAR(255), price_taxed VARCHAR(255), additional_files LONGTEXT DEFAULT '[]', internal_note TEXT, customer_note TEXT);
CREATE TABLE objednavky (id INT AUTO_INCREMENT PRIMARY KEY, status VARCHAR(255), order_id INT, author INT, vystaveni VARCHAR(255),
  price_untaxed VARCHAR(255), tax VARCHAR(255), price_taxed VARCHAR(255), additional_files LONGTEXT DEFAULT '[]', internal_note TEXT, customer_note TEXT);

CREATE DATABASE orders CHARACTER SET utf8mb4;
USE orders;
CREATE TABLE active (id INT AUTO_INCREMENT PRIMARY KEY, customer INT, status INT, priority INT, subject VARCHAR(255), deadline VARCHAR(255),
  employees LONGTEXT DEFAULT '{}', history LONGTEXT DEFAULT '{}', chat LONGTEXT DEFAULT '{}',
  evidence_user INT, evidence_datetime VARCHAR(255), evidence_contact_type VARCHAR(255), evidence_notes TEXT,
  evidence_job_type LONGTEXT DEFAULT '{"Vyroba":"false","PouzeSluzba":"false","Prodej":"false","Subdodavka":"false"}',
  evidence_vyroba_machines LONGTEXT DEFAULT '{}', evidence_caller LONGTEXT DEFAULT '{}', isCompleted BOOLEAN DEFAULT FALSE,
  vyroba_work_items LONGTEXT DEFAULT '{}', vyroba_grafika_items LONGTEXT DEFAULT '{}', vyroba_print_items LONGTEXT DEFAULT '{}',
  vyroba_dilna_items LONGTEXT DEFAULT '{}', vyroba_instalace_items LONGTEXT DEFAULT '{}');
