-- The tree file: one SQLite database. IDs are the tables' keys.
CREATE TABLE FactType (ID INTEGER PRIMARY KEY, Name TEXT NOT NULL, Abbreviation TEXT, Info INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Place (ID INTEGER PRIMARY KEY, Name TEXT NOT NULL, Code INTEGER NOT NULL DEFAULT 0, Latitude REAL, Longitude REAL, DisplayName TEXT);
CREATE TABLE Person (ID INTEGER PRIMARY KEY, Sex INTEGER NOT NULL DEFAULT 0, GivenName TEXT NOT NULL DEFAULT '', FamilyName TEXT NOT NULL DEFAULT '', NameSuffix TEXT NOT NULL DEFAULT '', IsDead INTEGER NOT NULL DEFAULT 0, PhotoID INTEGER);
CREATE TABLE Relationship (ID INTEGER PRIMARY KEY, Person1ID INTEGER, Person2ID INTEGER, Nature INTEGER NOT NULL DEFAULT 0, Status INTEGER NOT NULL DEFAULT 0, Preferred INTEGER NOT NULL DEFAULT 1);
-- A child of a couple (RelationshipID): Nature is the child's tie to Person1 of the couple, Nature2 to Person2.
CREATE TABLE ChildRelationship (ID INTEGER PRIMARY KEY, RelationshipID INTEGER NOT NULL, PersonID INTEGER NOT NULL, Nature INTEGER NOT NULL DEFAULT 10, Preferred INTEGER NOT NULL DEFAULT 1, Nature2 INTEGER NOT NULL DEFAULT 10);
-- A fact belongs to a person (PersonID) or a relationship (RelationshipID). Date is the text, SortDate its day number.
CREATE TABLE Fact (ID INTEGER PRIMARY KEY, PersonID INTEGER, RelationshipID INTEGER, FactTypeID INTEGER NOT NULL, Date TEXT, SortDate INTEGER NOT NULL DEFAULT 0, PlaceID INTEGER, Text TEXT, Preferred INTEGER NOT NULL DEFAULT 1, Private INTEGER NOT NULL DEFAULT 0);
CREATE TABLE MasterSource (ID INTEGER PRIMARY KEY, Title TEXT NOT NULL, Author TEXT, PublisherName TEXT, PublisherLocation TEXT, CallNumber TEXT, Comment TEXT, SourceType INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Citation (ID INTEGER PRIMARY KEY, MasterSourceID INTEGER NOT NULL, CitationText TEXT, Location TEXT, Footnote TEXT, Abbreviation TEXT, Info INTEGER NOT NULL DEFAULT 0);
-- Links of citations and media to their owners. OwnerType: 0 person, 1 fact, 2 relationship, 3 place.
CREATE TABLE CitationLink (ID INTEGER PRIMARY KEY, CitationID INTEGER NOT NULL, OwnerType INTEGER NOT NULL, OwnerID INTEGER NOT NULL);
CREATE TABLE Media (ID INTEGER PRIMARY KEY, Filename TEXT NOT NULL, Caption TEXT, Description TEXT);
CREATE TABLE MediaLink (ID INTEGER PRIMARY KEY, MediaID INTEGER NOT NULL, OwnerType INTEGER NOT NULL, OwnerID INTEGER NOT NULL);
CREATE TABLE Note (ID INTEGER PRIMARY KEY, OwnerType INTEGER NOT NULL, OwnerID INTEGER NOT NULL, Type INTEGER NOT NULL DEFAULT 1, Text TEXT);
CREATE TABLE Task (ID INTEGER PRIMARY KEY, OwnerType INTEGER NOT NULL, OwnerID INTEGER NOT NULL, Text TEXT, Priority INTEGER NOT NULL DEFAULT 0, CreateDate TEXT, DueDate TEXT, IsComplete INTEGER NOT NULL DEFAULT 0, Categories TEXT);
CREATE TABLE WebLink (ID INTEGER PRIMARY KEY, OwnerType INTEGER NOT NULL, OwnerID INTEGER NOT NULL, Name TEXT, URL TEXT);
CREATE TABLE Repository (ID INTEGER PRIMARY KEY, Name TEXT, Address TEXT, Phone TEXT, Email TEXT);
-- Sticky notes on people; Status 0 new, 1 read, 2 completed. AuthorPersonID is the author's own person in the tree, when known.
CREATE TABLE StickyNote (ID INTEGER PRIMARY KEY, PersonID INTEGER NOT NULL, Text TEXT, Author TEXT, AuthorEmail TEXT, AuthorPersonID INTEGER, Date TEXT NOT NULL, Status INTEGER NOT NULL DEFAULT 0);
CREATE TABLE Setting (Name TEXT PRIMARY KEY, Value TEXT);
-- The records the user visited (the history list): RecordID is the person's (media's, ...) ID, Type a HistoryEntryType.
CREATE TABLE History (ID INTEGER PRIMARY KEY, RecordID INTEGER NOT NULL, Type INTEGER NOT NULL, Name TEXT, Description TEXT, Time TEXT NOT NULL);
-- Saved lists: a filter and its items. Each item's Sql selects person IDs (a column named ID); IsInclude 1 adds them, 0 takes them away, in OrderNum order.
CREATE TABLE DynamicFilter (ID INTEGER PRIMARY KEY, Name TEXT NOT NULL, Type INTEGER NOT NULL DEFAULT 0, DynamicType INTEGER NOT NULL DEFAULT 0, Color INTEGER, IsFrozen INTEGER NOT NULL DEFAULT 0, ResultSetIsReady INTEGER NOT NULL DEFAULT 0);
CREATE TABLE DynamicFilterItem (ID INTEGER PRIMARY KEY, FilterID INTEGER NOT NULL, Json TEXT, Sql TEXT, OperationID INTEGER NOT NULL DEFAULT 0, IncludeID INTEGER NOT NULL DEFAULT 0, IsInclude INTEGER NOT NULL DEFAULT 1, OrderNum INTEGER NOT NULL DEFAULT 0, Parent INTEGER NOT NULL DEFAULT 0, InvalidatingTables INTEGER NOT NULL DEFAULT 0);
CREATE TABLE DynamicFilterPerson (FilterID INTEGER NOT NULL, PersonID INTEGER NOT NULL);
-- The change log: a macro command is one edit as the user sees it; its micro commands are the row changes, with the old and new rows as JSON, undone in reverse order.
CREATE TABLE MacroCommand (ID INTEGER PRIMARY KEY, Date TEXT NOT NULL, Description TEXT, OwnerType INTEGER NOT NULL DEFAULT 0, OwnerID INTEGER NOT NULL DEFAULT 0, OperationType INTEGER NOT NULL DEFAULT 0, Hidden INTEGER NOT NULL DEFAULT 0);
CREATE TABLE MicroCommand (ID INTEGER PRIMARY KEY, MacroCommandID INTEGER NOT NULL, TableName TEXT NOT NULL, RowID INTEGER NOT NULL, Action INTEGER NOT NULL, OldRow TEXT, NewRow TEXT);

INSERT INTO FactType (ID, Name, Abbreviation, Info) VALUES
 (1, 'Name', 'Name', 4), (2, 'Sex', 'Sex', 4), (3, 'Birth', 'Birth', 3), (4, 'Death', 'Death', 3), (5, 'Marriage', 'Marr', 11),
 (6, 'Burial', 'Burial', 3), (7, 'Residence', 'Resi', 7), (8, 'Occupation', 'Occu', 7), (9, 'Divorce', 'Div', 11), (10, 'Baptism', 'Bapt', 3),
 (11, 'Reference Number', 'Ref', 4), (12, 'Email', 'Email', 4), (13, 'Social Security Number', 'SSN', 4), (14, 'Education', 'Educ', 7),
 (15, 'Ancestral File Number', 'AFN', 4), (16, 'Changed', 'Chan', 1), (17, 'FamilySearch ID', 'FSID', 4), (18, 'Auto RIN', 'RIN', 4),
 (19, 'Relationship', 'Rela', 4), (20, 'Source Citation', 'Cite', 4), (21, 'Title', 'Titl', 4), (22, 'Nickname', 'Nick', 4);
CREATE TABLE ContactDetail (ID INTEGER PRIMARY KEY, FamilyName TEXT, GivenName TEXT, NameSuffix TEXT, BirthDate TEXT, Sex TEXT, Notes TEXT, ImageSource INTEGER, PersonID INTEGER, Provider INTEGER NOT NULL DEFAULT 0, ProviderID TEXT, GuestID TEXT, Flag INTEGER NOT NULL DEFAULT 0, InvitationData TEXT, PreferredEmailContactID INTEGER, Thumbnail BLOB);
CREATE TABLE Contact (ID INTEGER PRIMARY KEY, ContactDetailID INTEGER NOT NULL, InvitationSource TEXT NOT NULL DEFAULT '', InvitationSourceType INTEGER NOT NULL, Status INTEGER NOT NULL DEFAULT 0, Hidden INTEGER NOT NULL DEFAULT 0, AuthorID TEXT, AcceptedModifyDate TEXT, DocViewedDate TEXT);
