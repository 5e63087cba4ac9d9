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
-- colour is what the settings screen and the lists use; color and icon (base64 image) are what the production grids read.
CREATE TABLE priorities (id INT AUTO_INCREMENT PRIMARY KEY, value VARCHAR(255), colour VARCHAR(255), color VARCHAR(255), icon LONGTEXT);
CREATE TABLE statuses (id INT AUTO_INCREMENT PRIMARY KEY, value VARCHAR(255));
CREATE TABLE evidence_contact_types (id VARCHAR(255) PRIMARY KEY, name VARCHAR(255));
CREATE TABLE work_machine_types (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE material_item_types (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE work_item_types (id INT AUTO_INCREMENT PRIMARY KEY, value VARCHAR(255));
-- Ids must run 1, 2, 3 … without gaps (the order screen selects id - 1); status 99 is a cancelled order.
INSERT INTO priorities (id, value, colour, color) VALUES (1, 'Vysoká', '255,160,122', '255,160,122'), (2, 'Normální', '255,236,139', '255,236,139'), (3, 'Nízká', '255,255,255', '255,255,255');
INSERT INTO statuses (id, value) VALUES (1, 'Nová'), (2, 'Ve výrobě'), (3, 'Dokončená'), (99, 'Zrušená');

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
CREATE TABLE vyroba_grafika (id INT AUTO_INCREMENT PRIMARY KEY, `order` INT, source VARCHAR(255), amount VARCHAR(255), notes TEXT,
  item_grafika INT, item_grafika_subtype INT, item_grafika_machine INT, item_user_grafika INT,
  fileid LONGTEXT DEFAULT '{"id_original":"","id_clone":"","id_replica":""}');
CREATE TABLE vyroba_tisk (id INT AUTO_INCREMENT PRIMARY KEY, `order` INT, source VARCHAR(255), amount VARCHAR(255), notes TEXT,
  item_print_machine INT, item_material INT, item_user_printer INT, fileid LONGTEXT DEFAULT '{"id_pribal":"","id_vystup":"","id_nastriky":""}');
CREATE TABLE vyroba_dilna (id INT AUTO_INCREMENT PRIMARY KEY, `order` INT, source VARCHAR(255), amount VARCHAR(255), notes TEXT,
  item_dilna INT, item_dilna_subtype INT, item_user_dilna INT);
CREATE TABLE vyroba_instalace (id INT AUTO_INCREMENT PRIMARY KEY, `order` INT, source VARCHAR(255), amount VARCHAR(255), notes TEXT,
  item_instalace INT, item_instalace_subtype INT, item_user_instalace INT);

-- Names of the production items the order screen's grids show.
CREATE DATABASE app_items CHARACTER SET utf8mb4;
USE app_items;
CREATE TABLE vyroba_grafika_items (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE vyroba_grafika_subtype_items (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE vyroba_tisk_items (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE vyroba_tisk_subtype_items (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE vyroba_dilna_items (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE vyroba_dilna_subtype_items (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE vyroba_instalace_items (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
CREATE TABLE vyroba_instalace_subtype_items (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(255));
