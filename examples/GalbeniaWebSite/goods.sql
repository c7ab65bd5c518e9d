-- The table Goods.gspx shows (database gw, see web.config's GalbeniaWebSite.Db).
CREATE DATABASE IF NOT EXISTS gw CHARACTER SET utf8mb4;
USE gw;
CREATE TABLE IF NOT EXISTS goods (id INT PRIMARY KEY, name VARCHAR(40), kind VARCHAR(20), price DECIMAL(10,2), qty INT);
REPLACE INTO goods VALUES (1,'红茶','茶',10.50,2),(2,'绿茶','茶',20.00,4),(3,'咖啡','饮料',30.25,6),
  (4,'可乐','饮料',5.00,8),(5,'白茶','茶',40.00,1),(6,'果汁','饮料',12.00,3),(7,'乌龙','茶',18.00,5);
