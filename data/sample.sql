-- A sample tree: run after schema.sql. Three generations of the Smith and Walsh families.
INSERT INTO Place (ID, Name, Code, Latitude, Longitude) VALUES
 (1, 'Boston, Suffolk, Massachusetts, USA', 3, 42.36, -71.06), (2, 'Salem, Essex, Massachusetts, USA', 4, 42.52, -70.90), (3, 'Cork, Ireland', 11, 51.90, -8.47);
UPDATE Place SET DisplayName = Name;
INSERT INTO Person (ID, Sex, GivenName, FamilyName, NameSuffix, IsDead, PhotoID) VALUES
 (1, 1, 'John', 'Smith', '', 1, 1), (2, 2, 'Mary', 'Walsh', '', 1, NULL),
 (3, 1, 'William', 'Smith', '', 1, NULL), (4, 2, 'Ellen', 'Smith', '', 1, NULL), (5, 2, 'Anne', 'Carter', '', 1, NULL),
 (6, 1, 'Thomas', 'Smith', '', 0, NULL), (7, 2, 'Margaret', 'Smith', '', 0, NULL);
INSERT INTO Relationship (ID, Person1ID, Person2ID, Nature, Status) VALUES (1, 1, 2, 1, 1), (2, 3, 5, 1, 1);
INSERT INTO ChildRelationship (ID, RelationshipID, PersonID, Nature) VALUES (1, 1, 3, 10), (2, 1, 4, 10), (3, 2, 6, 10), (4, 2, 7, 10);
INSERT INTO Fact (ID, PersonID, RelationshipID, FactTypeID, Date, PlaceID, Text) VALUES
 (1, 1, NULL, 3, '12 Mar 1820', 3, NULL), (2, 1, NULL, 4, '1890', 1, NULL),
 (3, 2, NULL, 3, 'Abt 1825', 3, NULL), (4, 2, NULL, 4, 'Bef 1900', 1, NULL),
 (5, NULL, 1, 5, '4 Jun 1845', 1, NULL),
 (6, 3, NULL, 3, '1 Feb 1848', 1, NULL), (7, 3, NULL, 8, '1880', 2, 'Carpenter'), (8, 3, NULL, 4, '1920', 2, NULL),
 (9, 4, NULL, 3, '1850/51', 1, NULL), (10, 5, NULL, 3, 'Bet 1850-1852', 2, NULL),
 (11, NULL, 2, 5, '10 Oct 1872', 2, NULL), (12, 6, NULL, 3, '5 May 1875', 2, NULL), (13, 7, NULL, 3, '1878', 2, NULL);
INSERT INTO MasterSource (ID, Title, Author, PublisherName, PublisherLocation, CallNumber, Comment) VALUES
 (1, 'Boston Parish Registers', 'City Clerk', 'City of Boston', 'Boston', 'BPR-1', 'Births, marriages and burials');
INSERT INTO Citation (ID, MasterSourceID, CitationText, Location, Footnote, Abbreviation) VALUES
 (1, 1, 'Marriage of John Smith and Mary Walsh', 'vol. 3, p. 41', 'Boston Parish Registers, vol. 3, p. 41.', 'BPR 3:41'),
 (2, 1, 'Baptism of William Smith', 'vol. 4, p. 12', 'Boston Parish Registers, vol. 4, p. 12.', 'BPR 4:12');
INSERT INTO CitationLink (CitationID, OwnerType, OwnerID) VALUES (1, 1, 5), (2, 0, 3);
INSERT INTO Media (ID, Filename, Caption, Description) VALUES (1, 'john-smith.jpg', 'John Smith', 'Portrait, about 1880');
INSERT INTO MediaLink (MediaID, OwnerType, OwnerID) VALUES (1, 0, 1);
INSERT INTO Note (OwnerType, OwnerID, Type, Text) VALUES (0, 1, 1, 'Came from Cork to Boston about 1843.'), (0, 3, 2, 'Look for his apprenticeship papers.');
INSERT INTO Task (OwnerType, OwnerID, Text, Priority, CreateDate, DueDate, IsComplete, Categories) VALUES
 (0, 1, 'Find the ship John Smith arrived on', 1, '2024-01-10', '2024-06-30', 0, 'Immigration'), (0, 2, 'Order Mary Walsh''s death record', 2, '2024-01-10', NULL, 1, 'Records');
INSERT INTO WebLink (OwnerType, OwnerID, Name, URL) VALUES (0, 1, 'Cork emigration lists', 'https://example.org/cork-emigration');
INSERT INTO Setting (Name, Value) VALUES ('HomePerson', '1'), ('Categories.Media', 'Portraits' || char(10) || 'Records');
INSERT INTO DynamicFilter (ID, Name, Type, DynamicType, ResultSetIsReady) VALUES (1, 'Smiths born in Boston', 1, 0, 0);
INSERT INTO DynamicFilterItem (FilterID, Json, Sql, OperationID, IncludeID, IsInclude, OrderNum) VALUES
 (1, '{"Type":"FamilyName","Value":"Smith"}', 'SELECT ID FROM Person WHERE FamilyName = ''Smith''', 0, 0, 1, 0),
 (1, '{"Type":"BirthPlace","Value":"Salem"}', 'SELECT PersonID AS ID FROM Fact WHERE FactTypeID = 3 AND PlaceID = 2', 0, 0, 0, 1);
INSERT INTO StickyNote (PersonID, Text, Author, AuthorEmail, AuthorPersonID, Date, Status) VALUES (1, 'Grandmother says he came over on the Ocean Queen.', 'Margaret Smith', 'margaret@example.org', 7, '2024-02-01T09:30:00', 0);
