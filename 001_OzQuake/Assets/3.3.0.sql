-- 3.3.0: saved quakes keep their country and ShakeMap link
ALTER TABLE Quake ADD COLUMN Country varchar;
ALTER TABLE Quake ADD COLUMN ShakeMap varchar;
