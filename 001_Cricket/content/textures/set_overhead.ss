<spritesheet name="overhead">
	<sprite name="overhead">
		<texture name=".\textures\overhead.png">
			<transparent>255,0,255</transparent>
		</texture>
		<animation name="pitch"><frame><x>0</x><y>0</y><w>16</w><h>40</h></frame></animation>
		<animation name="batsman"><frame><x>24</x><y>0</y><w>9</w><h>9</h></frame></animation>
	</sprite>
</spritesheet>
