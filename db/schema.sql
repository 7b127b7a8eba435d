-- 只含本模块读写的列
CREATE TABLE Customer (Customer_ID TEXT PRIMARY KEY, Abbrev TEXT, Customer_Na TEXT, Address TEXT);
CREATE TABLE UserCustomer (UserNo TEXT, Customer_ID TEXT, PRIMARY KEY (UserNo, Customer_ID));
CREATE TABLE CustomerMachine (Customer_ID TEXT, MachineID TEXT, PRIMARY KEY (Customer_ID, MachineID));
CREATE TABLE CustomerAllInPayPartner (Customer_ID TEXT PRIMARY KEY, CUSID TEXT, AppID TEXT, PRIKEY TEXT, PUBKEY TEXT);
CREATE TABLE AllInPayTerminalInfo (TermNo TEXT PRIMARY KEY, Customer_ID TEXT, MachineID TEXT, Enable BOOLEAN NOT NULL DEFAULT 0);
CREATE TABLE OperateLog (ID INTEGER PRIMARY KEY, UserNo TEXT, OperateType INTEGER, DllName TEXT, ModuleName TEXT, Action TEXT, KeyValue TEXT, Remark TEXT, OperateTime TEXT);
CREATE TABLE SysOption (OptionName TEXT PRIMARY KEY, OptionValue TEXT);
