-- The service's tables, with the columns its SQL names (column order is the one the game's screens index).
create table if not exists profiles(id integer primary key autoincrement, name text unique, status integer, email text default '', password text default '', salt text default '');
create table if not exists matchScores(id integer primary key autoincrement, profile integer references profiles(id), runs integer, wickets integer, mode integer, bat text, bowl text, batStrength real, bowlStrength real, level integer);
create table if not exists efforts(id integer primary key autoincrement, profile integer references profiles(id), player text, value1 real, value2 real, type integer, description text, strength real, mode integer default -1, team1 text default '', team2 text default '');
