-- 3.0.0: saved quakes keep their source agency and duplicate link
ALTER TABLE Quake ADD COLUMN SourceID integer NOT NULL DEFAULT 0;
ALTER TABLE Quake ADD COLUMN DuplicateID integer;
ALTER TABLE Quake ADD COLUMN IsDuplicate integer NOT NULL DEFAULT 0;
