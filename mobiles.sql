-- Tables and room 1 of the Mobiles server. Load into the database that particle.properties names.

DROP TABLE IF EXISTS `users`;
CREATE TABLE `users` (
  `name` VARCHAR(50) NOT NULL PRIMARY KEY,
  `password` VARCHAR(50) NOT NULL,
  `email` VARCHAR(100) NOT NULL,
  `mission` VARCHAR(255) NOT NULL DEFAULT '',
  `sex` CHAR(1) NOT NULL DEFAULT 'M',
  `pants` INT NOT NULL DEFAULT 1,
  `shirt` INT NOT NULL DEFAULT 1,
  `head` INT NOT NULL DEFAULT 1,
  `rank` INT NOT NULL DEFAULT 1,
  `age` INT NOT NULL DEFAULT 0,
  `lastvisit` VARCHAR(20) NOT NULL DEFAULT '',
  `created` VARCHAR(20) NOT NULL DEFAULT ''
) DEFAULT CHARSET=utf8mb4;

DROP TABLE IF EXISTS `rooms`;
CREATE TABLE `rooms` (
  `id` INT NOT NULL PRIMARY KEY,
  `layout` VARCHAR(50) NOT NULL,
  `maxusers` INT NOT NULL,
  `decorid` INT NOT NULL,
  `doorx` INT NOT NULL,
  `doory` INT NOT NULL,
  `doorz` INT NOT NULL,
  `objects` TEXT NOT NULL,
  `heightmap` TEXT NOT NULL
) DEFAULT CHARSET=utf8mb4;

DROP TABLE IF EXISTS `bots`;
CREATE TABLE `bots` (
  `name` VARCHAR(50) NOT NULL PRIMARY KEY,
  `shouts` TEXT NOT NULL,
  `room` INT NOT NULL,
  `startx` INT NOT NULL,
  `starty` INT NOT NULL
) DEFAULT CHARSET=utf8mb4;

-- The character at column c of heightmap line r (r >= 1) is cell (c+1, r); the first and last
-- lines and the last column are not read. Room 1: walkable cells x 2-11, y 1-6, a wall at
-- (7..10, 3), a table at (4, 4) filling (4..5, 4..5), a chair at (3, 2); the door is (8, 1).
INSERT INTO `rooms` VALUES (1, 'lobby', 25, 1, 8, 1, 0,
  '1 chair 3 2 2 1\n2 table 4 4 0 1',
  'xxxxxxxxxxxx\nx0000000000x\nx0000000000x\nx00000xxxx0x\nx0000000000x\nx0000000000x\nx0000000000x\nxxxxxxxxxxxx\nxxxxxxxxxxxx');

INSERT INTO `users` (`name`, `password`, `email`, `mission`, `sex`, `created`) VALUES
  ('GuideBot', 'guidebot', 'guidebot@localhost', 'I show you around', 'M', '1/8/2026 00:00:00');

-- GuideBot walks (9, 2), (6, 1) and back to (3, 1), saying its lines in turn.
INSERT INTO `bots` VALUES ('GuideBot',
  'Welcome to the lobby!\nAsk me for a beer, a coffee or a whisky.', 1, 3, 1);
