-- 2.1.0: saved quakes keep the moment tensor
ALTER TABLE Quake ADD COLUMN MTFM varchar;
